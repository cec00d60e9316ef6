/*
 * Builds the lottery sample preview and draws this sub form at a computed screen position.
 * MakeLotterySampleComplete turns the collected sample map into an array and empties the map.
 * UpdateLotterySampleIndices then fills each empty slot (-1) in lotSampleIndices_ with an index
 * into that array, picked by weighted random choice that lowers items resembling already chosen
 * ones. Draw positions the form, optionally wraps rendering in a window, pushes an origin, and
 * undoes both in finally blocks.
 */
using game;
using bririlin.unity.ui;
using main;
using data;
using bririlin.unity.form;
using surface;
using System;
using System.Linq;

namespace form {

	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		public void MakeLotterySampleComplete() {
			// Indices stored in lotSampleIndices_ point into this array, so it must be built
			// before UpdateLotterySampleIndices runs.
			lotSampleItems_ = lotSampleList_.Values.ToArray();
			lotSampleHighItem_ = 0;

			if (lot_.id_ == 0) {
				foreach(DataPack l in lotSampleItems_) {
					if (l.type_ == 10) {
						// ClampMin keeps the larger value, so this tracks the highest rank among
						// type 10 samples.
						lotSampleHighItem_ = AppData.ClampMin(lotSampleHighItem_, l.GetItemData(true).GetRank());
					}
				}
			}

			lotSampleList_.Clear();
		}

		public void UpdateLotterySampleIndices() {
			// Per-level decay factor. It grows with each refresh: 25 on the first, 40 on the
			// second, capped at 75. Only slots still at -1 get a new pick; slots
			// already filled are kept.
			int change = AppData.ClampMax(25 + lotSampleUpdateCount_ * 15, 75);
			
			for(int sam = 0; sam < lotSampleIndices_.Length; sam++) {
				if (lotSampleIndices_[sam] != -1)
					continue;
				
				int[] weights = new int[lotSampleItems_.Length];
				
				Util.ArrayInit(weights, 100);
				
				for(int si = 0; si < lotSampleIndices_.Length; si++) {
					if (lotSampleIndices_[si] != -1)
						weights[lotSampleIndices_[si]] = 0;
				}
				
				for(int sii = 0; sii < lotSampleItems_.Length; sii++) {
					DataPack mainSample = lotSampleItems_[sii];
					// Each candidate starts at 10000 and is reduced by every filled slot holding a
					// sample of the same type.
					int w = 10000;

					for(int ssj = 0; ssj < lotSampleIndices_.Length; ssj++) {
						if (lotSampleIndices_[ssj] == -1)
							continue;
	
						DataPack subSample = lotSampleItems_[lotSampleIndices_[ssj]];
	
						if (mainSample.type_ != subSample.type_)
							continue;

						if (mainSample.type_ == 2) {
							AirplaneData mpd = mainSample.GetPlaneData(true);
							AirplaneData spd = subSample.GetPlaneData(true);

							if (mpd.image_ == spd.image_) {
								if (mpd.colorPattern_ == spd.colorPattern_) {
									w = 0;
								}
								else if (sam / 3 == ssj / 3) {
									w = w * 25 / 100;
								}
								else {
									w = w * 50 / 100;
								}
							}
						}
						else if (mainSample.type_ == 0) {
							PartsData mpd = mainSample.GetPartsData(true);
							PartsData spd = subSample.GetPartsData(true);

							if (mpd.image_ != -1) {
								if (mpd.image_ == spd.image_)
									w = 1;
							}
							else if (mpd.showBulletAlways_) {
								if (spd.showBulletAlways_) {
									if (mpd.GetBullet().sebNo_ == spd.GetBullet().sebNo_ && mpd.GetBullet().frame_ == spd.GetBullet().frame_)
										w = 1;
								}
							}
							else {
								if (mpd.GetIcon() == spd.GetIcon())
									w = 1;
							}

							if (mpd.category_ == spd.category_)
								w = w * 25 / 100;

							if (mpd.IsArms() == spd.IsArms())
								w = w * 50 / 100;

							// When lot_.id_ is 0, any same-type parts pair also cuts the weight to
							// 5%.
							if (lot_.id_ == 0)
								w = w * 5 / 100;
						}
						else if (mainSample.type_ == 10) {
							ItemData md = mainSample.GetItemData(true);
							ItemData od = subSample.GetItemData(true);

							if (md.icon_ == od.icon_)
								w = 1;
						}
					}
					
					sbyte[] tt = null;

					if (mainSample.type_ == 2)
						tt = mainSample.GetPlaneData(true).appearTechnology_;
					else if (mainSample.type_ == 0)
						tt = mainSample.GetPartsData(true).appearTechnology_;
					
					if (tt != null) {
						int count = 0, cur = 0;

						for(int ij = 0; ij < tt.Length; ij++) {
							if (tt[ij] == -1)
								continue;
							
							int ww = 100;
							
							// Each level of gap between the sample's technology entry and the
							// player's level multiplies ww by change percent. With change 25 and a
							// gap of 2, ww goes 100 to 25 to 6.
							for(int i = Math.Abs(tt[ij] - apdat_.technologyData_[ij].level_); i > 0; i--)
								ww = ww * change / 100;
							
							cur += AppData.ClampMin(ww, 1);
							count += 100;
						}
						
						// cur / count is the mean of the per-technology factors, so a sample close
						// on every tracked technology keeps most of its weight.
						w = w * cur / count;
					}
					else if (mainSample.type_ == 10) {
						ItemData mi = mainSample.GetItemData(true);
						
						// The rank gap is counted in steps of three. With a gap of 7 and change
						// 40, that is 2 steps, so ww goes 100 to 40 to 16.
						int dif = Math.Abs(mi.GetRank() - lotSampleHighItem_) / 3;
						int ww = 100;
						
						for(; dif > 0; dif--)
							ww = ww * change / 100;
						
						w = w * ww / 100;
					}
					
					// A floor of 1 keeps every sample selectable even after heavy penalties.
					weights[sii] = AppData.ClampMin(w, 1);
				}
				
				// The pick is stored at once, so later slots in this pass treat it as filled when
				// computing their penalties.
				lotSampleIndices_[sam] = Util.RandomChoice(weights);
			}

			// For lottery ids 1 and 3, the first three slots are passed as plane images; unfilled
			// slots stay null in the array.
			if (lot_.id_ == 1 || lot_.id_ == 3) {
				Airplane[] planes = new Airplane[3];
			
				for(int i = 0; i < 3; i++) {
					if (lotSampleIndices_[i] == -1)
						continue;
					
					DataPack sam = lotSampleItems_[lotSampleIndices_[i]];
					
					planes[i] = sam.GetPlane();
				}

				apdat_.UpdateAirplaneImages(planes, true);
			}

			// Raising the counter makes change larger on the next refresh.
			lotSampleUpdateCount_++;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);

			if (type_ == TYPE_MAIN_MENU || submenuParent_ != null)
				UpdateMenuLayout();

			int x = x_, y = y_;

			// When the game form is at the top, a per-type vertical offset from configData_ is
			// added.
			if (formMan_.GetForm(0) == apdat_.frmGame_)
				y += configData_[type_][2];

			if (type_ == TYPE_LOGIN_NEWS || type_ == TYPE_PUMPKIN_SHOP || type_ == TYPE_PLANE_SHOP
				|| type_ == TYPE_WEAPON_SHOP || type_ == TYPE_CUSTOM_SHOP || type_ == TYPE_PAWN_SHOP || type_ == TYPE_TOOL_SHOP)
				y -= 10;
							else if (type_ == TYPE_CONSORT_RESULT)
				y -= 5;

			// Lottery and lobby forms are drawn without BeginWindow, and EndWindow is skipped for
			// them to match.
			bool beginWindow = type_ != TYPE_LOTTERY && type_ != TYPE_LOBBY;

			if (beginWindow)
				view_.BeginWindow(g);

			try {
				// The layout is 240 by 240. Larger screens centre it, for example a width of 320
				// adds 40 to x.
				if (view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240) {
					bririlin.unity.form.FormBase topForm = formMan_.GetForm(0);
					int topFormId = topForm.GetId();
					bool menuOverBack = topFormId == 2 && IsMenu() && type_ != TYPE_PLANE_SORT_MENU;

					if (!menuOverBack) {
						if (topFormId == 1 && type_ == TYPE_SAVE_MENU) {
							x += (view_.GetGameWidth() - 240) / 2;

							if (view_.GetGameHeight() > 240)
								y += 40 - AppData.Clamp(310 - view_.GetGameHeight(), 0, 40);
						}
						else if (topFormId == 1 && view_.GetGameHeight() > 240
							&& (formMan_.GetFormsNum() <= 1 || formMan_.GetForm(1).GetId() != 5)) {
							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;
						}
						else if (type_ == TYPE_CONFIG) {
							const int HEIGHT = 210;

							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;

							// If the 210-high config panel would reach the bottom edge, it is
							// re-centred vertically.
							if (y + (HEIGHT + 3) >= view_.GetGameHeight())
								y = (view_.GetGameHeight() - (HEIGHT + 6)) / 2;
						}
						else if (type_ != TYPE_ARMS_SELECT && type_ != TYPE_LOBBY && type_ != TYPE_LOTTERY) {
							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;
						}
					}
				}

				bririlin.unity.form.FormBase submenu = formMan_.GetTopForm();

				if (type_ == TYPE_TOWN_SHOP || type_ == TYPE_PLANE_SHOP || type_ == TYPE_TOOL_SHOP
					|| type_ == TYPE_WEAPON_SHOP || type_ == TYPE_CUSTOM_SHOP || type_ == TYPE_PAWN_SHOP
					|| type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2 || type_ == TYPE_PUMPKIN_SHOP) {
					// Shop forms shift 25 right while the plane sort menu is the top form.
					if (submenu.GetId() == 6 && ((SubForm)submenu).type_ == TYPE_PLANE_SORT_MENU)
						x += 25;
				}

				int sx = 0;

				if (type_ == TYPE_AIRPLANE_LIST || type_ == TYPE_BOARD_AIRPLANELIST || type_ == TYPE_SALEPLANE_LIST
					|| type_ == TYPE_PLANE_SHOP || type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST) {
					if (apdat_.CheckForm(6, TYPE_PLANE_SORT_MENU))
						sx = 20;
				}

				g.PushOrigin(x + sx, y, false);

				try {
					_draw(g);
				}
				finally {
					g.PopOrigin();

					// For 500 ms after touchInvalidTime_ is set, touch components are cleared on
					// every frame.
					if (touchInvalidTime_ != 0 && java.lang.JSystem.CurrentTimeMillis() - touchInvalidTime_ < 500)
						GameView.GetInstance().ClearTouchComponent();
				}
			}
			finally {
				if (beginWindow)
					view_.EndWindow();
			}
		}
	}
}
