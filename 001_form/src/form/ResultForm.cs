/*
 * Shows the result screen after a battle, quest or field: a title chosen by resultType_, each
 * fighter's experience gain animated into level-ups, and at most DROPITEM_MAX dropped items, which
 * are stored in the player's stock when the player confirms. Callers fill the form through Start,
 * AddUnit or AddPilot, SetExp and AddItem. Init then scales experience, merges and trims the drop
 * list, and creates an offscreen that DynamicRender draws into. Update runs _update once per frame
 * (more under debug keys), which moves state_ from STATE_START to STATE_NORMAL, then to
 * STATE_NOTICE if there are flagged items, and finally pops or switches to next_. Draw lays the
 * offscreen image, its overlays, any notice and the black fade over one another.
 */
using System;
using java.lang;
using java.util;
using kairo.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using bririlin.unity.util;
using game;
using game.field;
using data;
using surface;
using main;

namespace form
{
	/// <summary>
	/// リザルト
	/// </summary>
	public class ResultForm : MyFormBase
	{
		/// <summary>
		/// Values of state_. SetStateSoftLabel indexes softLabels_ with them, so they must stay
		/// within 0 to 3.
		/// </summary>
		public const int STATE_START = 0;
		public const int STATE_NORMAL = 1;
		public const int STATE_NOTICE = 2;
		public const int STATE_FINISH = 3;
		
		public int state_;
		/// <summary>
		/// Counts frames since the last ChangeState. It drives the opening fade and slide-in.
		/// </summary>
		private int frame_;
		
		/// <summary>
		/// Total experience shown at the top, already scaled by SetExp.
		/// </summary>
		public int exp_;
		/// <summary>
		/// While this is positive, _update only counts it down and skips all other work.
		/// </summary>
		public int wait_;
		/// <summary>
		/// One row per fighters_ entry, indexed by the INFOP_ constants.
		/// </summary>
		public int[][] info_;
		/// <summary>
		/// For each fighter, the sum of status gains over all level-ups on this screen, indexed by
		/// status id 0 to 7.
		/// </summary>
		public int[][] lvupBonus_;
		/// <summary>
		/// Each entry is int[]{fighter index, kind, frame}. _update advances the frame and drops
		/// the entry at 20, and DynamicRender draws only kind 0.
		/// </summary>
		public Vector effects_;
		/// <summary>
		/// For each fighter, the lines of its info box. Element 0 is null and is drawn as the
		/// status row; AddMessage appends text lines after it.
		/// </summary>
		public Vector[] infoLine_;
		
		/// <summary>
		/// Jingle to play once on the first _update that gets past wait_, or -1 for none.
		/// </summary>
		public int jingle_;
		/// <summary>
		/// Set once every fighter's row reaches mode 2, and never cleared afterwards. Confirmation
		/// is only accepted while it is set.
		/// </summary>
		public bool fin_;
		
		/// <summary>
		/// Each element is object[]{Character, JInteger experience, FieldUnit or null}, as built by
		/// AddUnit and AddPilot.
		/// </summary>
		public Vector fighters_ = new Vector();
		public Vector planes_ = new Vector();
		public Vector items_ = new Vector();
		
		/// <summary>
		/// MODE is 0 while experience is fed in, 1 while extra info lines scroll, and 2 when the
		/// row is done. FRAME counts steps within the mode. EXP keeps the scaled gain and EXP_BUF
		/// holds what is still to be added.
		/// </summary>
		private const int INFOP_MODE = 0;
		private const int INFOP_FRAME = 1;
		private const int INFOP_EXP = 2;
		private const int INFOP_EXP_BUF = 3;
		/// <summary>
		/// LVUP counts level-ups. LVUP_FRAME cycles from 1 to 9 to shake the level number.
		/// LVUP_TFRAME runs the level-up title after the first level-up. ANIM drives the body
		/// animation.
		/// </summary>
		private const int INFOP_LVUP = 4;
		private const int INFOP_LVUP_FRAME = 5;
		private const int INFOP_LVUP_TFRAME = 6;
		private const int INFOP_ANIM = 7;
		/// <summary>
		/// CURRENT_LINE is the first visible info line and LINE_SCROLL is its pixel offset. END is
		/// the row length.
		/// </summary>
		private const int INFOP_CURRENT_LINE = 8;
		private const int INFOP_LINE_SCROLL = 9;
		private const int INFOP_END = 10;
		
		/// <summary>
		/// Pixel distance between info lines. It is also reused as the 20-frame length of the
		/// opening wait and of each half of a fade.
		/// </summary>
		private const int LINESCROLL_STEP = 20;
		
		public AreaData field_;
		public StageData stage_;
		public Quest quest_;
		
		/// <summary>
		/// Kinds of result. Lose, retreat, failed escort and time limit play the lose jingle and do
		/// not start the result BGM.
		/// </summary>
		public const int RESULTTYPE_BATTLE_WIN = 0;
		public const int RESULTTYPE_BATTLE_LOSE = 1;
		public const int RESULTTYPE_BATTLE_RETREAT = 2;
		public const int RESULTTYPE_QUEST_CLEAR = 3;
		public const int RESULTTYPE_FIELD_CLEAR = 4;
		public const int RESULTTYPE_FAILED_ESCORT = 5;
		public const int RESULTTYPE_TIMELIMIT = 6;
		/// <summary>
		/// Titles the battle passes to Start.
		/// </summary>
		public const int TITLE_VICTORY = RESULTTYPE_BATTLE_WIN;
		public const int TITLE_DEFEAT = RESULTTYPE_BATTLE_LOSE;
		public const int TITLE_DRAW = RESULTTYPE_BATTLE_RETREAT;
		public const int TITLE_RETIRE = RESULTTYPE_FAILED_ESCORT;
		public const int TITLE_NIGHTMAREBALANCE = RESULTTYPE_TIMELIMIT;
		
		public int resultType_;
		/// <summary>
		/// Form to switch to when leaving. When it is null, the form pops itself instead.
		/// </summary>
		public bririlin.unity.form.FormBase next_;
		
		public const int DROPITEM_MAX = 4;
		
		/// <summary>
		/// Clears the lists before any use and caches the AppData instance that every drawing and
		/// update step uses.
		/// </summary>
		public ResultForm()
			: base(10)
		{
			Reset();
			apdat_ = AppData.GetInstance();
		}

		public override String ToString()
		{
			return "ResultForm";
		}

		/// <summary>
		/// Must run after the fighters and items are added, because it sizes info_ and infoLine_
		/// from fighters_ and rewrites items_.
		/// </summary>
		public override bool Init()
		{
			base.Init();
			
			info_ = JTool.MakeArray<int[][]>(fighters_.Size(), INFOP_END);
			infoLine_ = new Vector[fighters_.Size()];
			for (int i = 0; i < fighters_.Size(); ++i) {
				object[] obj = (object[])fighters_.ElementAt(i);
				data.Character chara = (data.Character)obj[0];
				game.field.FieldUnit unit = (game.field.FieldUnit)obj[2];
				// Mercenaries and null characters keep 0 in EXP and EXP_BUF, so their rows finish
				// without any gain.
				if (chara != null && !chara.IsMercenary()) {
					// Scaled through long so that a large gain times the ratio does not overflow
					// int. For example, 1000 with ratio 150 gives 1500. A negative result is
					// clamped to 0.
					int exp = (int)((long)(((JInteger)obj[1]).IntValue()) * (long)apdat_.GetReviseExpRatio() / 100L);
					if (exp < 0) exp = 0;
					info_[i][INFOP_EXP] = info_[i][INFOP_EXP_BUF] = exp;
				}
				infoLine_[i] = new Vector();
				infoLine_[i].AddElement( (String)null );
			}

			// Eight slots, matching the eight statuses that are snapshot at each level-up.
			lvupBonus_ = JTool.MakeArray<int[][]>(fighters_.Size(), 8);
			
			fin_ = false;
			
			// -1 means no fade is in progress.
			fadeType_ = -1;
			effects_ = new Vector();
			
			// Walks backward so that RemoveElementAt does not skip the next element. Every
			// category 4 item is removed and its data_[0][0] is summed; two such items holding 3
			// and 5 give 8.
			int oldTicket = 0;
			for (int i = items_.Size() - 1; i >= 0; --i) {
				DataPack pack = (DataPack)items_.ElementAt(i);
				Item item = pack.GetItem();
				if (item != null && item.GetCategoryId() == 4) {
					oldTicket += item.GetData().data_[0][0];
					items_.RemoveElementAt(i);
				}
			}
			
			// The sum comes back as one pack of item id 20 that carries the total as its option,
			// placed first.
			if (oldTicket > 0) {
				DataPack pack = new DataPack();
				pack.Init(apdat_.GetItem(20, 0));
				pack.SetOption(oldTicket);
				items_.InsertElementAt(pack, 0);
			}

			// Merges repeated packs of item ids 20 and 10 into the first pack of each id. A pack
			// without an option counts as 1, so three plain id 10 packs become one with option 3.
			// The index steps back after a removal so the next element is not skipped.
			DataPack dataPack1000 = null;
			DataPack dataPack1001 = null;
			for (int i = 0; i < items_.Size(); ++i) {
				DataPack pack = (DataPack)items_.ElementAt(i);
				Item item = pack.GetItem();
				if (item == null) continue;
				if (item.GetData().id_ == 20) {
					if (dataPack1000 == null) {
						dataPack1000 = pack;
					} else {
						if (dataPack1000.opt_ == null) dataPack1000.SetOption(1);
						dataPack1000.opt_[0] += pack.opt_ != null ? pack.opt_[0] : 1;
						items_.RemoveElementAt(i); --i;
					}
				} else if (item.GetData().id_ == 10) {
					if (dataPack1001 == null) {
						dataPack1001 = pack;
					} else {
						if (dataPack1001.opt_ == null) dataPack1001.SetOption(1);
						dataPack1001.opt_[0] += pack.opt_ != null ? pack.opt_[0] : 1;
						items_.RemoveElementAt(i); --i;
					}
				}
			}

			// Trims the list to DROPITEM_MAX by removing, one at a time, a pack with the lowest
			// score priority*10000 + rare*100 + rank, picked at random among ties. Packs without
			// an Item score 0. For example, six packs lose their two lowest-scoring packs over two
			// passes.
			while (items_.Size() > DROPITEM_MAX) {
				int min = int.MaxValue;
				for (int i = 0; i < items_.Size(); ++i) {
					DataPack pack = (DataPack)items_.ElementAt(i);
					Item item = pack.GetItem();
					int num = 0;
					if (item != null) {
						num = item.GetData().priority_ * 10000 + item.GetData().rare_ * 100 + item.GetRank();
					}
					if (num < min) {
						min = num;
					}
				}
				Vector list = new Vector();
				for (int i = 0; i < items_.Size(); ++i) {
					DataPack pack = (DataPack)items_.ElementAt(i);
					Item item = pack.GetItem();
					int num = 0;
					if (item != null) {
						num = item.GetData().priority_ * 10000 + item.GetData().rare_ * 100 + item.GetRank();
					}
					if (num == min) {
						list.AddElement(pack);
					}
				}
				int r = Util.Random(list.Size());
				DataPack del = (DataPack)list.ElementAt(r);
				items_.RemoveElement(del);
			}

			jingle_ = -1;
			if (resultType_ == RESULTTYPE_BATTLE_LOSE ||
			    resultType_ == RESULTTYPE_BATTLE_RETREAT ||
				resultType_ == RESULTTYPE_FAILED_ESCORT ||
				resultType_ == RESULTTYPE_TIMELIMIT) {
				jingle_ = (int)Sound.JINGLE.LOSE;
			}
			
			// -1 makes _update record the currently playing BGM on its first pass.
			backupBgm_ = -1;

			// The offscreen is filled by DynamicRender at the size and format that GetLayout
			// gives.
			offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), null,
			                                             new Offscreen.GetLayoutMethod(GetLayout), 0, 1);

			noticeList_.Clear();
			
			return true;
		}

		/// <summary>
		/// Full game-screen size, RGBA, nearest filtering.
		/// </summary>
		private void GetLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = view_.GetGameWidth();
			height = view_.GetGameHeight();
			format = Image.Format.RGBA8888;
			filterMode = Image.Filter.Nearest;
		}

		/// <summary>
		/// Screen positions that DynamicRender collects so that Draw can place the level label and
		/// experience icon over the offscreen image. exX of -1 marks a row without the experience
		/// icon, as for a mercenary.
		/// </summary>
		class NotOffscreenData
		{
			public int levelX;
			public int levelY;
			public int exX;
			public int exY;
		}
		
		private java.util.Vector<NotOffscreenData> notOffscreenData_;
		
		/// <summary>
		/// Draws the screen body into the offscreen: background, title, total experience, the
		/// fighter window, the drop panel and level-up effects. notOffscreenData_ is rebuilt on
		/// every call. When the offscreen already holds an image and the form is not active, it
		/// returns false without drawing.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			notOffscreenData_ = new Vector<NotOffscreenData>();
			
			if (offscreen.IsEmpty == false) {
				if (Active() == false) {
					return false;
				}
			}

			bool isOpenWindow = true;
			int backAlpha = 255;
			// During the first 10 frames of STATE_START only the frames and backgrounds are drawn.
			if (state_ == STATE_START) {
				if (frame_ < 10) {
					isOpenWindow = false;
				}
			}
			
			int winY = 0;

			apdat_.DrawSebRepeat(g, apdat_.resResult_, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());

			apdat_.resResult_.DrawSeb(g, view_.GetGameWidth() / 2, 1, 4);
			if (isOpenWindow) {
				string title = "";
				if (resultType_ == RESULTTYPE_BATTLE_WIN) {
					title = LT("戦闘に勝利しました！");
				} else if (resultType_ == RESULTTYPE_BATTLE_LOSE) {
					title = LT("戦闘に敗北しました…");
				} else if (resultType_ == RESULTTYPE_BATTLE_RETREAT) {
					title = LT("戦域から離脱しました");
				} else if (resultType_ == RESULTTYPE_QUEST_CLEAR) {
					// Quest results read quest_ and field clear reads field_, so Start must supply
					// the one that matches resultType_.
					title = LT("『<0>』達成！", quest_.GetName());
				} else if (resultType_ == RESULTTYPE_FIELD_CLEAR) {
					title = LT("『<0>』クリア！", field_.name_);
				} else if (resultType_ == RESULTTYPE_FAILED_ESCORT) {
					title = LT("『<0>』失敗", quest_.GetName());
				} else if (resultType_ == RESULTTYPE_TIMELIMIT) {
					title = LT("時間切れ…");
				}
				g.SetColor(255, 255, 255);
				g.DrawString(title, view_.GetGameWidth() / 2, 8, 2);
			}

			if (isOpenWindow) {
				Font font_ = g.GetFont(null);
				int expY = 30;
				int expW = view_.GetGameWidth() - 86;
				g.SetColor(255, 255, 255);
				g.DrawString(Comma(exp_), expW + 19 + 6, expY);
			}
			
			const int winX = 5;
			winY = 45;
			int winW = view_.GetGameWidth() - 10;
			int winH = view_.GetGameHeight() - 101;
			g.SetColor(205, 205, 192);
			g.DrawRect2(winX, winY, winW, winH);
			apdat_.DrawSebRepeat(g, apdat_.resResult_, winX + 1, winY + 1, 6, 0, winW - 2, winH - 2);
			// Blends sprite 49 at about one eighth strength: with backAlpha fixed at 255,
			// 32*255/255 gives 32.
			g.PushRenderMode(1, 32 * backAlpha / 255, 255 - 32 * backAlpha / 255);
			apdat_.resField_.DrawSeb(g, winX + winW / 2, winY + winH / 2, 49);
			g.PopRenderMode();

			int fighterBasePos = winY + 7;
			int fighterInterval = 45;
				
			if (isOpenWindow) {
				// At most three fighter rows are drawn, 45 pixels apart, even if fighters_ holds
				// more.
				for (int i = 0; i < 3; ++i) {
					if (i < fighters_.Size()) {
						object[] obj = (object[])fighters_.ElementAt(i);
						int[] info = info_[i];
						int px = 20;
						int py = fighterBasePos + i * fighterInterval;
						if (i != 0) {
							g.SetColor(AppData.COLOR_LINE);
							g.DrawLine(winX + 3, py - 7, winX + winW - 3 - 1, py - 7, 1);
						}
						py += 5;
					
						data.Character chara = (data.Character)obj[0];

						game.field.FieldUnit @unit = (game.field.FieldUnit)obj[2];
						int y = py;

						int x = px;
						// Pose 5 once the fighter has levelled up on this screen, otherwise pose
						// 2. The body frame starts 5 steps after INFOP_ANIM, which the first
						// level-up resets to 0.
						int lx = info_[i][INFOP_LVUP] == 0 ? 2 : 5;
						int bodyFrame = apdat_.GetBodyFrame(lx, AppData.ClampMin(info[INFOP_ANIM] - 5, 0));
						apdat_.DrawHuman(g, x, (y + 31), lx, bodyFrame, chara.id_, 0, 0, -1);

							x += 15;
						
							g.SetColor(0x1E, 0x1E, 0x1E);
							g.DrawText(chara.name_, x, y, 72, 0);
							
							x += 77;

							// The level label is drawn later in Draw at this position, not into
							// the offscreen.
							NotOffscreenData not = new NotOffscreenData();
							not.levelX = x;
							not.levelY = y;
							not.exX = -1;
							not.exY = -1;
							notOffscreenData_.Add(not);
							
							x += 16;
						
							int shakeY = 0;
							// The level number bounces while LVUP_FRAME is cycling.
							if (info[INFOP_LVUP_FRAME] > 0) {
								shakeY = Util.Easing2(0, 10, 10, info[INFOP_LVUP_FRAME], 80);
							}
							apdat_.DrawNumImage(g, 88, (long) chara.level_,
							                    x, y - shakeY, 0, 0);
							
							x += 16;
						
						if (!chara.IsMercenary()) {
							int expX = x + 10;
							int expW = (view_.GetGameWidth() - 15 - 32 - expX);
							not.exX = expX;
							not.exY = y + 1 - 8;
							Font.PushLocalizeSetting(false);
							g.PushFont(8);
							g.SetColor(30, 30, 30);
							g.DrawText("" + chara.exp_, expX + 18, y + 1 - 8 + 2, expW - 18, 4);
							g.PopFont();
							Font.PopLocalizeSetting();
							apdat_.DrawExpGauge(g, expX, y + 2, expW, chara.exp_,
							                    chara.GetNextExp(), 0);
							
							int numX = expX + expW + 2;
							int numY = (y + 2);
							// While the row is still in mode 0, the remaining gain slides in from
							// 10 pixels to the left.
							if (state_ == STATE_NORMAL) {
								if (info[INFOP_MODE] == 0) {
									numX += Graph.Easing(-10, 0, 10, info[INFOP_FRAME], 80);
									apdat_.DrawNumImage(
										g, 35, ";", info[INFOP_EXP_BUF], "", numX, numY, 0, 0);
								}
							}
						}
						
						y += 17;

						x = 35;
						int boxX = x;
						int boxR = winX + winW - 4;
						g.SetColor(0x90, 0x8E, 0x8D);
						apdat_.FillArcRect(g, boxX, y - 3, boxR - boxX, 17, 4);
						g.SetColor(0x5, 0x23, 0x40);
						apdat_.FillArcRect(g, boxX + 1, (y - 3) + 1, boxR - boxX - 2, 17 - 2, 3);
						g.SetColor(0x08, 0x52, 0x96);
						apdat_.FillArcRect(g, boxX + 2, (y - 3) + 2, boxR - boxX - 3, 17 - 3, 2);
						// Clips to the box so that scrolled lines stay inside it. Two lines are
						// drawn, the second LINESCROLL_STEP lower, and both are lifted by
						// INFOP_LINE_SCROLL.
						g.SetClip(0, y - 2, view_.GetGameWidth(), 17 - 1);
						for (int j = 0; j < 2; ++j) {
							if (info[INFOP_CURRENT_LINE] + j < infoLine_[i].Size()) {
								String text = (String)infoLine_[i].ElementAt(info[INFOP_CURRENT_LINE] + j);
								int textY = y + j * LINESCROLL_STEP - info[INFOP_LINE_SCROLL];
								if (text == null) {
									for (int k = 0; k < data.Character.MAIN_STATUS.Length; ++k) {
										// Splits the box evenly into one cell per main status.
										// Each cell shows its icon at two-thirds scale, then the
										// value 8 pixels to the right.
										int[] statusArea = apdat_.GetEvenlyDivisionArea(boxX + 3, boxR - 1, 0, k, data.Character.MAIN_STATUS.Length);
										int status = data.Character.MAIN_STATUS[k];
										g.PushMatrix(Matrix.Scale(0.67f, 0.67f));
										apdat_.resCom_.DrawSeb(g, statusArea[0] - 1, textY + 1, 86,
										                       data.Character.STATUSICONS[status]);
										g.PopMatrix();
										statusArea[0] += 8;
										Font.PushLocalizeSetting(false);
										g.PushFont(8);
										// After a level-up, the cell shows the summed gain in
										// yellow, or nothing for a stat that did not rise.
										if (info[INFOP_LVUP] > 0) {
											if (lvupBonus_[i][status] > 0) {
												g.SetColor(0xff, 0xff, 0x00);
												g.DrawString("+" + lvupBonus_[i][status], statusArea[0] + (statusArea[1] - statusArea[0]) / 2, textY + 2 + Util.Easing2(0, -2, 4, info[INFOP_LVUP_FRAME], 0), 2);
											}
										} else {
											g.SetColor(255, 255, 255);
											g.DrawString((long)chara.GetStatus(status), statusArea[0] + (statusArea[1] - statusArea[0]) / 2, textY + 2, 2);
										}
										g.PopFont();
										Font.PopLocalizeSetting();
									}
								} else {
									g.SetColor(255, 255, 255);
									g.DrawString(text, boxX + (boxR - boxX) / 2, textY, 2);
								}
							}
						}
						g.ClearClip();
						if (info[INFOP_LVUP_TFRAME] > 0) {
							apdat_.resCom_.DrawSebAnchor(g, px + 8,
							                             (py + 31) - 20 - Graph.Easing(-10, 24, 12, info[INFOP_LVUP_TFRAME], 80),
							                            11, 2);
						}
					}
				}
				
				// Prompt sprite shown once every row is finished and confirmation is accepted.
				if (fin_) {
					apdat_.resCom_.seb[42].Frame();
					apdat_.resCom_.DrawSeb(g, winX + winW - 6, winY + winH - 3, 42);
				}
			}

			if (state_ == STATE_START) {
				g.SetRenderMode();
			}
			
			// The drop panel sits 51 pixels above the bottom edge and slides up from below the
			// screen during STATE_START.
			winY = view_.GetGameHeight() - 51;
			if (state_ == STATE_START) {
				winY = Graph.Easing(view_.GetGameHeight() + 10, winY, 10, frame_ - 1, 80);
			}
			apdat_.resResult_.DrawSeb(g, 2, winY, 2);
			apdat_.resResult_.DrawSeb(g, 0, winY - 8, 1);

			if (isOpenWindow) {
				for (int i = 0; i < items_.Size(); ++i) {
					DataPack pack = (DataPack)items_.ElementAt(i);
					// Two columns of two rows: items 0 and 1 fill the left column, items 2 and 3
					// the right.
					int[] area = apdat_.GetEvenlyDivisionArea(10, view_.GetGameWidth() - 10, 0, i / 2, 2);
					int x = area[0];
					int y = winY + 14 + (i % 2) * 18;
					apdat_.resResult_.DrawSeb(g, x, y - 2, 3);
					// Type 10 packs are items, shown with their count when the option is above 1.
					// Type 0 packs are parts.
					if (pack.type_ == 10) {
						Item item = pack.GetItem();
						apdat_.DrawIcon(g, x + 1, y - 1, item, false, true);
						g.SetColor(255, 255, 255);
						if (pack.opt_ != null && pack.opt_[0] > 1) {
							g.DrawString(item.GetName() + " " + item.GetNumText(pack.opt_[0]), x + 20, y);
						} else {
							g.DrawString(item.GetName(), x + 20, y);
						}
					} else if (pack.type_ == 0) {
						Parts item = pack.GetParts();
						apdat_.DrawIcon(g, x, y - 2, item, false, true, true, true, null);
						g.SetColor(255, 255, 255);
						g.DrawString(item.GetName(), x + 20, y);
					}
				}
			}

			if (isOpenWindow) {
				for (int i = 0; i < effects_.Size(); ++i) {
					int[] eff = (int[])effects_.ElementAt(i);
					if (eff[1] != 0) continue;
					int y_ = fighterBasePos + eff[0] * fighterInterval;
					int index = eff[2];
					if (index < apdat_.resCom_.seb[154].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g, 88, y_ + 6, 154, index);
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Advances either the fade or the screen. A fade runs type 1 toward black, then enters
		/// fadeState_ and runs type 2 back out; when that ends, Update returns false. Otherwise
		/// _update runs count times and stops once this form is no longer on top.
		/// </summary>
		public override bool Update()
		{
			base.Update();
			
			int count = 1;
			// In debug builds, holding key state 16 runs 20 steps per frame, and adding key state
			// 32 runs 400.
			if (Config.DEBUG) {
				if (canvas_.CheckKeyState(16)) {
					count = LINESCROLL_STEP;
					if (canvas_.CheckKeyState(32)) {
						count = 20 * 20;
					}
				}
			}
			if (fadeType_ != -1) {
				// The frame counter must exceed 20, so each half of the fade lasts 21 frames.
				if (++fadeFrame_ > LINESCROLL_STEP) {
					fadeFrame_ = 0;
					if (fadeType_ == 1) {
						fadeType_ = 2;
						ChangeState(fadeState_);
						fadeState_ = -1;
					} else {
						fadeType_ = -1;
						SetStateSoftLabel(state_);
						return false;
					}
				}
			} else {
				for (int i = 0; i < count; ++i) {
					if (apdat_.IsTopForm(this) == false) {
						break;
					}
	
					_update(i);
				}
				SetStateSoftLabel();
			}
			return true;
		}
		/// <summary>
		/// One logical frame. A frameCount above 0 marks an extra debug iteration, which stops as
		/// soon as another form is on top.
		/// </summary>
		private bool _update(int frameCount)
		{
			if (dialog_ != null) {
				return true;
			}
			if (frameCount > 0 && formMan_.GetTopForm() != this) {
				return false;
			}
			frame_ = (frame_ + 1) % int.MaxValue;
			
			// Only the current form advances; otherwise only frame_ has moved.
			if (formMan_.GetCurrentForm() != this) {
				return true;
			}
			
			if (wait_ > 0) {
				--wait_;
				return true;
			}
			
			// For results other than the loss-like ones, the playing BGM is remembered once so
			// Finish can restore it after a quest clear, and BGM 20 is requested every frame. If
			// several BGMs report state 2, the last one in AppData.BGM wins.
			if (resultType_ != RESULTTYPE_BATTLE_LOSE &&
			    resultType_ != RESULTTYPE_BATTLE_RETREAT &&
			    resultType_ != RESULTTYPE_FAILED_ESCORT &&
				resultType_ != RESULTTYPE_TIMELIMIT) {
				if (backupBgm_ == -1) {
					for (int i = 0; i < AppData.BGM.Length; ++i) {
						if (apdat_.resSound_.sound[AppData.BGM[i]].GetState() == 2) {
							backupBgm_ = AppData.BGM[i];
						}
					}
				}
				apdat_.PlayBgm(20);
			}
			if (jingle_ != -1) {
				apdat_.PlayJingle(jingle_, 5);
				jingle_ = -1;
			}
			
			if (state_ == STATE_START) {
				// Leaves the opening after 20 frames or on a pulse of key 1048576, the key used
				// for every skip and confirm on this screen. Until then, all forms are redrawn
				// each frame.
				if (frame_ >= LINESCROLL_STEP || canvas_.CheckKeyPulse(1048576)) {
					ChangeState(STATE_NORMAL);
				} else {
					formMan_.DrawAllForms();
				}
			} else if (state_ == STATE_NORMAL) {
				
				// Stays false while any row has not yet reached mode 2.
				if (fin_ == false) {
					fin_ = true;
					for (int i = 0; i < fighters_.Size(); ++i) {
						int[] info = info_[i];
						if (info[INFOP_MODE] != 2) {
							fin_ = false;
						}
					}
				}
				// Stores the drops only on confirmation after all rows are finished. Items go to
				// stock, parts go to the parts stock, and category 3 items also add count times
				// data_[0][0] to save slot 46.
				if (fin_ == true && canvas_.CheckKeyPulse(1048576)) {
					System.Collections.Generic.List<int[]> rareItems = new System.Collections.Generic.List<int[]>();
					for (int i = 0; i < items_.Size(); ++i) {
						DataPack pack = (DataPack)items_.ElementAt(i);
						if (pack.type_ == 10) {
							Item item = pack.GetItem();
							// A pack without an option counts as one.
							int ct = 1;
							if (pack.opt_ != null) ct = pack.opt_[0];
							item.AddStock(ct);
							// Items with flag 8192 are totalled per id into rareItems as {id,
							// count} pairs, to be announced after the drops are stored.
							if (item.Check(8192)) {
								int[] ticket = null;
								for (int j = 0; j < rareItems.Count; ++j) {
									if (rareItems[j][0] == item.id_) {
										ticket = rareItems[j];
										break;
									}
								}
								if (ticket == null) {
									ticket = new int[]{item.id_, 0};
									rareItems.Add(ticket);
								}
								ticket[1] += ct;
							}
	
							if (item.GetCategoryId() == 3) {
								apdat_.save_.ints[46] = (bririlin.unity.util.SecureInt)((int)apdat_.save_.ints[46] + ct * item.GetData().data_[0][0]);
							}
						} else if (pack.type_ == 0) {
							Parts parts = (Parts)pack.GetParts();
							PartsData data = parts.GetData();
							apdat_.AddStockParts(parts);
						}
					}
					
					// A cleared quest is counted, set to state 3 and removed from the quest list.
					if (resultType_ == RESULTTYPE_QUEST_CLEAR) {
						apdat_.TrialCountUp(5);
						quest_.ChangeState(3);
						apdat_.questList_.RemoveElement(quest_);
					}

					if (rareItems.Count > 0) {
						for (int m = 0; m < rareItems.Count; ++m) {
							Item item = apdat_.items_[rareItems[m][0]];
							int num = rareItems[m][1];
							String str = LT("『<0>』を", item.GetName());
							// A single item reads without a number; more than one adds the count
							// text.
							if (num <= 1) {
								str += LT("入手 ").Trim();
							} else {
								str += LT(" <0>入手", item.GetNumText(num));
							}
							AddNotice(str, false, new DataPack(item), 6, num);
						}
						ChangeState(STATE_NOTICE);
					} else {
						// With no notices, the form leaves at once. A set battleArenaTeam_ goes
						// through the fade into STATE_FINISH instead of switching directly.
						if (next_ == null) {
							return Pop();
						} else {
							if (apdat_.battleArenaTeam_ != null) {
								SetFade(STATE_FINISH);
							} else {
								return formMan_.ChangeCurrentForm(next_, false);
							}
						}
					}
				}

				// pushEnter makes the inner loop run a fighter's row all the way to mode 2 within
				// this one frame. Without it, each row takes one step per frame.
				bool pushEnter = canvas_.CheckKeyPulse(1048576);
				for (int i = 0; i < fighters_.Size(); ++i) {
					object[] obj = (object[])fighters_.ElementAt(i);
					int[] info = info_[i];
					data.Character chara = (data.Character)obj[0];
					game.field.FieldUnit unit = (game.field.FieldUnit)obj[2];
					++info[INFOP_ANIM];
					if (info[INFOP_LVUP_FRAME] > 0) {
						// Counts up to 9 and wraps to 0, which ends the shake after one cycle.
						info[INFOP_LVUP_FRAME] = (info[INFOP_LVUP_FRAME] + 1) % 10;
					}
					if (info[INFOP_LVUP_TFRAME] > 0) {
						++info[INFOP_LVUP_TFRAME];
					}
					while (true) {
						++info[INFOP_FRAME];
						if (info[INFOP_MODE] == 0) {
							// Mode 0 first waits 20 steps. The key, or the fighter being a
							// mercenary, skips the wait.
							if (info[INFOP_FRAME] < 20) {
								if (pushEnter || chara.IsMercenary()) {
									info[INFOP_FRAME] = 20;
								}
							}
							if (info[INFOP_FRAME] >= 20) {
								// Each step adds at most a twentieth of the next level's
								// requirement, and at least 1. With nextExp 300 and 1000 buffered,
								// a step adds 15; with the key held, it adds 45 (three times as
								// much, capped by the buffer and nextExp).
								long amount = info[INFOP_EXP_BUF];
								long nextExp = chara.GetNextExp();
								// A nextExp of -1 means there is no next level: the whole buffer
								// is used up without adding experience.
								if (nextExp != -1) {
									amount = AppData.ClampMax(amount, AppData.ClampMin(nextExp / 20, 1));
									if (pushEnter) {
										amount = AppData.ClampMax(amount * 3, info[INFOP_EXP_BUF]);
										amount = AppData.ClampMax(amount, nextExp);
									}
								}
								if (nextExp != -1) {
									// Never carries past the current level in one step. With exp_
									// 290 of 300, at most 10 is added.
									amount = AppData.ClampMax(amount, nextExp - (long)chara.exp_);
								}
								info[INFOP_EXP_BUF] -= (int) amount;
								if (nextExp != -1) {
									chara.exp_ += amount;
									if (chara.level_ < chara.GetLevelMax() &&
									    chara.exp_ >= nextExp) {
										// Statuses are snapshot before LevelUp so the per-status
										// gain can be added to lvupBonus_ afterwards.
										int[] beforeLvUp = new int [8];
										for (int j = 0; j < beforeLvUp.Length; ++j) {
											beforeLvUp[j] = chara.GetStatus(j);
										}
										// Any experience beyond the requirement carries over into
										// the new level.
										chara.exp_ -= nextExp;
										chara.LevelUp();
										// When the new level equals the job-change level, a
										// message line is queued that mode 1 will scroll to.
										if (chara.GetNextJobLevel() == chara.level_) {
											AddMessage(chara, LT("転職が可能になりました!!"));
										}
										apdat_.PlaySe((int)Sound.SE.LVUP);
										++info[INFOP_LVUP];
										info[INFOP_LVUP_FRAME] = 1;
										// Only the first level-up restarts the body animation and
										// the title sprite.
										if (info[INFOP_LVUP] == 1) {
											info[INFOP_ANIM] = 0;
											info[INFOP_LVUP_TFRAME] = 1;
										}
										
										effects_.AddElement(new int[]{i, 0, 0});
										for (int j = 0; j < beforeLvUp.Length; ++j) {
											amount = chara.GetStatus(j) - beforeLvUp[j];
											lvupBonus_[i][j] += (int)amount;
										}
									}
									// At the level cap, experience is held at 0.
									if (chara.level_ >= chara.GetLevelMax()) {
										chara.exp_ = 0;
									}
								}
								// With the buffer empty, the row finishes, or goes to mode 1 if
								// messages besides the status line are waiting.
								if (info[INFOP_EXP_BUF] <= 0) {
									info[INFOP_MODE] = 2;
									info[INFOP_FRAME] = 0;
									if (infoLine_[i].Size() >= 2) {
										info[INFOP_MODE] = 1;
									}
								}
							}
						} else if (info[INFOP_MODE] == 1) {
							// Scrolls 2 pixels per step from step 5, and advances a line after 10
							// steps. FRAME then drops to -35, so the next scroll waits 40 steps.
							// With one message, the row ends 40 steps after its line comes up.
							int waitFrames = 5;
							int scroll = 40;
							if (info[INFOP_FRAME] == waitFrames &&
							    info[INFOP_CURRENT_LINE] >= infoLine_[i].Size() - 1) {
								info[INFOP_MODE] = 2;
								info[INFOP_FRAME] = 0;
							} else if (info[INFOP_FRAME] >= waitFrames) {
								info[INFOP_LINE_SCROLL] += 2;
								if (info[INFOP_LINE_SCROLL] >= LINESCROLL_STEP) {
									++info[INFOP_CURRENT_LINE];
									info[INFOP_LINE_SCROLL] = 0;
									info[INFOP_FRAME] = waitFrames - scroll;
								}
							}
						} else if (info[INFOP_MODE] == 2) {
							break;
						}
						
						if (pushEnter == false || info[INFOP_MODE] == 2) {
							break;
						}
					}
				}
			} else if (state_ == STATE_NOTICE) {
				// Only the first queued notice is animated.
				Notice notice = noticeList_[0];
				// Frame holds at 19 until the key moves it to 20, which is accepted from frame 5.
				// It then runs on, and the notice is removed when it reaches 23.
				if (notice.Frame != 19) {
					++notice.Frame;
				}
				if (notice.Frame > 22) {
					noticeList_.RemoveAt(0);
					// When the last notice is gone, the form leaves the same way as without
					// notices, except that there is no arena fade.
					if (noticeList_.Count == 0) {
						if (next_ == null) {
							return Pop();
						} else {
							return formMan_.ChangeCurrentForm(next_, false);
						}
					}
				}
				if (5 <= notice.Frame && notice.Frame < 20) {
					if (canvas_.CheckKeyPulse(1048576)) {
						notice.Frame = 20;
					}
				}
			}
			
			// Walks backward so that removals do not skip entries.
			for (int i = effects_.Size() - 1; i >= 0; --i) {
				int[] eff = (int[])effects_.ElementAt(i);
				if (++eff[2] >= 20) {
					effects_.RemoveElementAt(i);
				}
			}

			return true;
		}
		
		/// <summary>
		/// Lays the offscreen image, the level and experience icons, the current notice and the
		/// fade over one another, in that order.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			
			int backAlpha = 255;
			// The whole image fades in over the first 10 frames of the opening.
			if (state_ == STATE_START) {
				backAlpha = Graph.Easing(0, 255, 10, frame_, 0);
				g.SetRenderMode(1, backAlpha, 255 - backAlpha);
			}
			g.DrawImage(offscreen_.Image, 0, 0, 0, 0, view_.GetGameWidth(), view_.GetGameHeight());
	
			int expX = view_.GetGameWidth() - 86;
			int expY = 30;
			Image ei = apdat_.resCom_.img[61];
			g.DrawScaledImage(ei, expX, expY + 2, 17, 10, 0, 0, ei.GetWidth(), ei.GetHeight());
			// An extra icon marks an experience ratio above 100.
			if (apdat_.GetReviseExpRatio() > 100) {
				apdat_.resCom_.DrawSebAnchor(g, expX + 20, expY + 5, 54, 2, 4);
			}

			if (notOffscreenData_ != null) {
				foreach (NotOffscreenData not in notOffscreenData_) {
					apdat_.resCom_.DrawSeb(g, not.levelX, not.levelY + 4, 10);
					if (not.exX != -1) {
						g.DrawScaledImage(ei, not.exX, not.exY, 17, 10, 0, 0, ei.GetWidth(), ei.GetHeight());
					}
				}
			}
			
			g.SetRenderMode();

			// A notice fades in over 2 frames and fades out over 2 frames after frame 20.
			if (state_ == STATE_NOTICE && noticeList_.Count > 0) {
				Notice notice = noticeList_[0];
				
				int centerY = view_.GetGameHeight() / 2;
				centerY -= 6;

				int na = Graph.Easing(0, 255, 2, notice.Frame, 0);
				if (notice.Frame > 20) {
					na = Graph.Easing(255, 0, 2, notice.Frame - 20, 0);
				}
				g.SetRenderMode(1, na, 255 - na);
				
				if (notice.Data != null) {
					int noticeX = 120;
					int noticeY = centerY;
					apdat_.resCom_.DrawSebAnchor(g, noticeX, noticeY, 188, 0, 34);
					noticeY += 5;

					// The icon starts 2 frames after the notice does, once the fade-in is
					// complete.
					int animFrame = (notice.Frame - 2);
					if (animFrame >= 0) {
						DataPack pack = notice.Data;
						// iw is the width of the icon plus count, used to centre the group on x
						// 120. An item with count 12 is 14 + 11 + 2*8 = 41 wide.
						int iw = 16;
						if (pack.type_ == 1 || pack.type_ == 10) {
							iw = 14;
						}
						if (notice.Num > 1) {
							iw += 11 + Util.GetNumFigures(notice.Num) * 8;
						}
						noticeX -= iw / 2;
						if (pack.type_ == 1 || pack.type_ == 10) {
							ItemData item = pack.GetItemData(true);
							apdat_.DrawIcon(g, noticeX, noticeY - 7, item, false);
							noticeX += 14;
						} else if (pack.type_ == 0) {
							Parts item = pack.GetParts();
							apdat_.DrawIcon(g, noticeX, noticeY - 8, item, false, true, true, true, null);
							noticeX += 16;
						}
						if (notice.Num > 1) {
							++noticeX;
							apdat_.resCom_.DrawSebAnchor(g, noticeX, noticeY + 6, 35, 13, 64);
							noticeX += 10;
							apdat_.DrawNumImage(g, 35, notice.Num, noticeX, noticeY + 6, 0, 64);
						}
						if (animFrame < apdat_.resCom_.seb[154].GetMaxFrame()) {
							apdat_.resCom_.DrawSeb(g, noticeX, noticeY, 154, animFrame);
						}
					}
					
					centerY += 65;
				}
				apdat_.resField_.DrawSeb(g, 120, centerY, 16, notice.Warning ? 1 : 0);
				centerY -= 14;

				// The text and prompt appear only at full opacity. The text drops 2 pixels into
				// place over its first frames.
				if (na == 255) {
					if (notice.Frame >= 3) {
						int animFrame = (notice.Frame - 3);
						g.SetColor(255, 255, 255);
						g.DrawStringBold(notice.Text, 120, centerY + 8 + AppData.ClampMin(2 - animFrame, 0), Graphics.GetColorOfRGB(0, 0, 0), 2);
					}
					if (notice.Frame >= 5) {
						apdat_.resCom_.seb[42].Frame();
						apdat_.resCom_.DrawSeb(g, 205, centerY + 20, 42);
					}
				}
				
				g.SetRenderMode();
			}

			// Black overlay that darkens over 20 frames for type 1 and clears for type 2.
			if (fadeType_ != -1) {
				int na = 0;
				if (fadeType_ == 1) {
					na = Graph.Easing(0, 255, 20, fadeFrame_, 0);
				} else {
					na = Graph.Easing(255, 0, 20, fadeFrame_, 0);
				}
				if (na != 0) {
					g.SetRenderMode(1, na, 255 - na);
					g.SetColor(0, 0, 0);
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode();
				}
			}
			GameView.AddTouch(2);
		}
		
		/// <summary>
		/// Soft-key label pairs for each state_, as [left, right] indexes into AppData.softLabels_.
		/// All four pairs are 0 here.
		/// </summary>
		private static readonly int[][] softLabels_ = {
			new int[2], new int[2], new int[2], new int[2]
		};

		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		
		/// <summary>
		/// Restores the remembered BGM only after a quest clear, then disposes the offscreen and
		/// clears the lists.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
	
			if (backupBgm_ != -1 && resultType_ == RESULTTYPE_QUEST_CLEAR) {
				apdat_.PlayBgm(backupBgm_);
			}
			
			if (offscreen_ != null) {
				offscreen_.Dispose();
			}
			offscreen_ = null;
			
			Reset();

			return true;
		}
		
		/// <summary>
		/// Reset runs first, so fighters and items must be added after Start and before Init reads
		/// them.
		/// </summary>
		public void Start(bririlin.unity.form.FormBase next, int resultType, AreaData field, StageData stage,
		                  Quest quest)
		{
			Reset();
			next_ = next;
			resultType_ = resultType;
			field_ = field;
			stage_ = stage;
			quest_ = quest;
		}
		
		/// <summary>
		/// Only the two lists and next_ are cleared. resultType_, exp_ and the other fields keep
		/// their values.
		/// </summary>
		public void Reset()
		{
			fighters_.RemoveAllElements();
			items_.RemoveAllElements();
			next_ = null;
		}
		
		/// <summary>
		/// Resets frame_ and drops any dialog. Reaching STATE_FINISH switches straight to next_.
		/// </summary>
		public void ChangeState(int state)
		{
			SetStateSoftLabel(state);
			
			frame_ = 0;
	
			dialog_ = null;
			
			state_ = state;
			if (state == STATE_FINISH) {
				formMan_.ChangeCurrentForm(next_, false);
			}
		}
		
		public void SetStateSoftLabel()
		{
			SetStateSoftLabel(state_);
		}
		/// <summary>
		/// Does nothing while a fade runs, so the labels set by SetFade stay in place.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			if (fadeType_ != -1) return;
			
			int[] buf = softLabels_[state];
			if (buf != null) {
				int left = buf[0];
				int right = buf[1];
			
				base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
			}
		}
		
		/// <summary>
		/// The stored experience is raw; Init scales it by the experience ratio.
		/// </summary>
		public void AddUnit(game.field.FieldUnit unit, int exp)
		{
			fighters_.AddElement(new object[]{unit.fighter_.pilot_, new JInteger(exp), unit});
		}
		
		public void AddPilot(data.Character pilot, int exp)
		{
			fighters_.AddElement(new object[]{pilot, new JInteger(exp), null});
		}
		
		/// <summary>
		/// Scales through long, in the same way as the per-fighter gain in Init.
		/// </summary>
		public void SetExp(int exp)
		{
			exp_ = (int)((long)exp * (long)apdat_.GetReviseExpRatio() / 100L);
		}
		
		public void AddItem(DataPack data)
		{
			AddItem(data, false);
		}
		/// <summary>
		/// head puts the pack at the front, before the rest of the drops.
		/// </summary>
		public void AddItem(DataPack data, bool head)
		{
			if (head) {
				items_.InsertElementAt(data, 0);
			} else {
				items_.AddElement(data);
			}
		}

		/// <summary>
		/// Matches by reference, so every entry holding this Character gets the line. It relies on
		/// infoLine_ built by Init.
		/// </summary>
		private void AddMessage(data.Character chara, String msg)
		{
			for (int i = 0; i < fighters_.Size(); ++i) {
				object[] data = (object[])fighters_.ElementAt(i);
				if (chara == data[0]) {
					infoLine_[i].AddElement(msg);
				}
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		public override bool ProcessBackKey()
		{
			return true;
		}

		/// <summary>
		/// One queued announcement shown in STATE_NOTICE. Frame is its animation clock and Num is
		/// the count shown next to the icon.
		/// </summary>
		class Notice
		{
			public String Text;
			public bool Warning;
			public DataPack Data;
			public int Num;
			public int Se;
			public int Frame;
		}
		private System.Collections.Generic.List<Notice> noticeList_ = new System.Collections.Generic.List<Notice>();
		private void AddNotice(String text, bool warn, DataPack data, int se, int dataNum)
		{
			Notice notice = new Notice();
			notice.Text = text;
			notice.Warning = warn;
			notice.Data = data;
			notice.Num = dataNum;
			notice.Se = se;
			noticeList_.Add(notice);
		}
		
		/// <summary>
		/// BGM that was playing before BGM 20 was requested, or -1.
		/// </summary>
		private int backupBgm_;
		
		/// <summary>
		/// Starts darkening toward state and sets both soft-key labels to entry 0 while the fade
		/// runs.
		/// </summary>
		public void SetFade(int state)
		{
			fadeType_ = 1;
			fadeFrame_ = 0;
			fadeState_ = state;
			base.SetSoftLabel(AppData.softLabels_[0],
			                 AppData.softLabels_[0],
			                 null, null);
		}

		/// <summary>
		/// fadeType_ is -1 with no fade, 1 while darkening and 2 while clearing. fadeState_ is the
		/// state entered between the two halves.
		/// </summary>
		private Offscreen offscreen_;
		private int fadeFrame_;
		private int fadeType_;
		private int fadeState_;
	}
}
