/*
 * Draws the body of a sub-window each frame, picking one layout from the value of type_. The
 * layouts are the shop lists and the sell screen, the medal shop, the repair result, the parts
 * equip screen, area and stage selection, airplane lists, the quest list and quest detail, and an
 * area notice; any other type is handed to _draw3. Most branches call DrawWindow and read the
 * returned rect array for every later coordinate. They then draw the slice of a list that starts
 * at scrollValue_, highlight the row at select_, and register touch regions with
 * GameView.AddTouch, where the row index is ORed into the touch code. The branches read the form
 * state that other code sets (page_, mode_, frame_, select_, scrollValue_ and the list fields).
 * Drawing also changes data: read_ flags are set on the rows shown, and the challenge ticket save
 * values can be updated.
 */
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.graph;
using bririlin.unity.native;
using bririlin.unity.util;
using data;
using game;
using game.room;
using system.install;
using system.billing.ui;
using system.coin;

namespace form{

	public partial class SubForm : MyFormBase, JRunnable{

/// <summary>
/// Runs once per frame with the form's current state; one if/else chain on type_ decides the whole
/// layout, and only the matched branch draws anything.
/// </summary>
private void _draw2a(Graphics g){
	// The font in effect on entry is kept so the quest detail branch can measure the quest name
	// with it after other calls have pushed and popped fonts.
	Font fontBackup = g.GetFont (null);
	// All seven shop kinds share one list layout; the pawn shop is the sell screen and changes
	// only headers, colors and the empty message.
	if(   type_ == TYPE_PUMPKIN_SHOP
	|| type_ == TYPE_TOWN_SHOP
	|| type_ == TYPE_PLANE_SHOP
	|| type_ == TYPE_WEAPON_SHOP
	|| type_ == TYPE_CUSTOM_SHOP
	|| type_ == TYPE_PAWN_SHOP
	|| type_ == TYPE_TOOL_SHOP
	){
		// The window is placed at y 218 and ends up 206 high (186 plus 20).
		int y=218;
		int h=186;
		h+=20;

		// The first title is the default for the pumpkin shop type; every other shop type
		// overwrites it below, and the town shop puts town_.name_ into the <0> slot.
		string str = LT("パンプキン商会");

		if(type_ == TYPE_TOWN_SHOP){
			str = LT("<0> 掘り出し物",town_.name_);
		}else if(type_ == TYPE_PLANE_SHOP){
			str = LT("飛行機ディーラー");
		}else if(type_ == TYPE_WEAPON_SHOP){
			str = LT("兵器屋");
		}else if(type_ == TYPE_CUSTOM_SHOP){
			str = LT("カスタムショップ");
		}else if(type_ == TYPE_TOOL_SHOP){
			str = LT("道具屋");
		}else if(type_ == TYPE_PAWN_SHOP){
			str = LT("持ち物の売却");
		}

		// True only for the pawn shop; it switches the header to sell price and owned count, stops
		// prices turning red for lack of money, and picks the sell-side empty message.
		bool soushutsuMode = type_ == TYPE_PAWN_SHOP;

		// 一覧リスト
		Vector aryList = aryList_[page_];
		// list1_[page_] packs field and genre as field*1000+genre, so 2005 gives field 2 and genre
		// 5; because C# integer division truncates toward zero, -1 gives field 0 and genre -1,
		// which picks the "all" label below.
		int tabField = list1_[page_]/1000;
		int tabGenre = list1_[page_]%1000;

		// The plane shop shows mode_ out of 2 in the window's page indicator, so the two plane
		// views act as pages; other shops show page_ out of the number of tabs in list1_.
		int[] rect;
		if( type_ == TYPE_PLANE_SHOP ){
			rect = DrawWindow( g, y, h, str, 8, 24, 21, 4, mode_, 2 );
		}else{
			rect = DrawWindow( g, y, h, str, 8, 24, 21, 4, page_, list1_.Length );
		}

		// Throughout this code rect[9] and rect[7] act as the left and right content edges,
		// rect[6] and rect[8] as the top and bottom, and rect[11] as the inner height.
		int x = rect [9] + 10;
		int yy = GetBoxHeaderY ( rect [6] );
		int add = 22;

		// The scroll bar is sized for 5 visible rows; wilL below must stay 5 as well or the bar
		// and the rows will disagree.
		DrawScroll (g, rect, aryList.Size (), 5, 0 , 131072);

		//ヘッダースペック
		g.SetColor (60, 100, 200);
		// The plane spec header is laid out right to left in 28 px columns, walking MAINSPECKS
		// backwards so the last spec sits at the right edge; the row loop further down walks the
		// same way, so values line up under their headers.
		if (type_ == TYPE_PLANE_SHOP && mode_ == 1) {
			int ss = 28;
			int ix = rect [7] - 6;
			int ix_now = ix;
			for (int i = 0; i < data.AirplaneData.MAINSPECKS.Length; i++) {
				// Spec ids 0 and 1 get an icon and the others their name. With rect[7]=230 the
				// first column is centered at 224-14=210; after it ix_now is 196, so the shaded
				// band for i=1 covers x 168 to 196.
				int j = data.AirplaneData.MAINSPECKS [data.AirplaneData.MAINSPECKS.Length - 1 - i];
				if (j == 0 || j == 1) {
					apdat_.resCom_.DrawSebAnchor (g, ix_now - ss/2, yy-1, 86, data.AirplaneData.SPECKICONS [j], 2);
				}else{
					g.SetColor (60, 100, 200);
					g.DrawString (data.AirplaneData.SPECKNAMES [j],ix_now - ss/2, yy, 2);
				}
				// Odd columns get a light band as tall as the list area, which makes alternate
				// columns easy to tell apart.
				if( i%2 == 1 ){
					g.SetColor( 209, 247, 255 );
					g.FillRect( ix_now-ss, rect[6]+4, ss, rect[11]-30 );
				}
				ix_now -= ss;
			}
		}else{
			//ヘッダーテキスト
			if (soushutsuMode) {
				// Sell screen header: sale price at the right, owned count 61 px to its left, and
				// a marker under the price when the purchase ratio is above 100.
				g.DrawString (LT ("売価"), rect [7] - 10, yy, 4);
				g.DrawString (LT ("所有"), rect [7] - 70 + 9, yy, 4);
				if (apdat_.GetRevisePurchaseRatio () > 100) {
					apdat_.resCom_.DrawSebAnchor (g, rect [7] - 10, yy+13, 54, 2, 4);
				}
			} else if (type_ == TYPE_TOWN_SHOP) {
				// The town shop header shows the player's money from save slot lngs[1], in red
				// when it is negative, and a marker when the price ratio is below 100.
				apdat_.resField_.DrawSebAnchor (g, rect [7], yy - 3, 40, 4);
				if ((long)apdat_.save_.lngs [1] >= 0) {
					g.SetColor (Graphics.GetColorOfRGB (252, 254, 254));
				} else {
					g.SetColor (Graphics.GetColorOfRGB (255, 0, 0));
				}
				g.DrawString (MyFormBase.YEN ((long)apdat_.save_.lngs [1]), rect [7] - 6, yy, 4);
				if (apdat_.GetRevisePriceRatio () < 100) {
					apdat_.resCom_.DrawSebAnchor (g, rect [7] - 10, yy+13, 54, 3, 4);
				}
			} else {
				// In the plane shop an extra column at the far right holds the acquired mark, so
				// the price header moves 15 px left to make room.
				int wx = 0;
				if (type_ == TYPE_PLANE_SHOP) {
					g.DrawString (LT ("入手"), rect [7] + 5, yy, 4);
					wx -= 15;
				}
				g.DrawString (LT ("価格"), rect [7] - 10 + wx, yy, 4);
				if (apdat_.GetRevisePriceRatio () < 100) {
					apdat_.resCom_.DrawSebAnchor (g, rect [7] - 10 + wx, yy+13, 54, 3, 4);
				}
				// Weapon and custom shops have no stock column.
				if (type_ != TYPE_WEAPON_SHOP && type_ != TYPE_CUSTOM_SHOP) {
					g.DrawString (LT ("在庫"), rect [7] - 70 + 9, yy, 4);
				}
			}
			string gen = string.Empty;

			// The genre label follows the decoded tab: genre -1 means all, field 0 uses item
			// category names, field 1 the parts category data and field 2 the airplane type names;
			// any other field leaves the label empty.
			if (tabGenre == -1) {
				// 全て
				gen = LT ("全て");
			} else if (tabField == 0) {
				// アイテム
				gen = data.ItemData.CATEGORYNAMES [tabGenre];
			} else if (tabField == 1) {
				// パーツ
				gen = apdat_.partsCategoryData_ [tabGenre].name_;
			} else if (tabField == 2) {
				// 飛行機
				gen = data.AirplaneData.TYPENAMES [tabGenre];
			}
			g.SetColor (60, 100, 200);
			g.DrawString (gen, x, yy, 17);
			g.SetColor (30, 30, 30);
			// The entry count sits 77 px right of the genre label.
			g.DrawString (LT ("<0>種類",aryList.Size ()), x + 65 + 12, yy, 4);
		}

		// Number of rows drawn per screen; it must match the 5 passed to DrawScroll.
		int wilL = 5;

		// yy はHeader分下ろす
		yy = rect[6] + 10;
		// Only the window from scrollValue_ to scrollValue_+4 is drawn, and the loop stops early
		// at the end of the list.
		for (int i = scrollValue_; i < scrollValue_ + wilL; i++)
		{
			if (i >= aryList.Size())
			{
				break;
			}

			DataPack pack = (DataPack)aryList.ElementAt(i);

			//カーソル表示
			bool select = (select_ == i);

			// In plane list mode 0 the row's right edge moves 10 px in so the acquired mark drawn
			// at rect[7]-16 does not overlap the highlight.
			int endX = rect[7] - 10;
			if(type_ == TYPE_PLANE_SHOP && mode_ == 0)
			{
				endX -= 10;
			}
			//カーソル描画色
			int color = select? main.AppData.COLOR_SELECT_TEXT: Graphics.GetColorOfRGB(30,30,30);

			//カーソル表示（位置）
			if(select){
				// The highlight bar starts after the 20 px icon column and runs to endX, 14 px
				// high.
				int itemX=x+20;

				g.SetColor (main.AppData.COLOR_SELECT_BG);
				g.FillRect( itemX-1, yy-1, endX-itemX+2, 14 );
			}

			// 売却  / 売却される飛行機の選択
			if( pack.type_ == -1 ){

				apdat_.resGame_.DrawSeb( g, x-4, yy-1, 12 );
				g.SetColor( color );
				if( type_ == TYPE_PLANE_SHOP ){
					g.DrawString(LT("飛行機の売却"),x+20,yy);
					// The two counts are passed as one tab-joined string to fill the <0> and <1>
					// slots of the label.
					g.DrawString( LT("<0>/<1>機", apdat_.airplanes_.Size()+"\t"+apdat_.GetAirplaneMax() ), endX, yy, 4 );
				}else{
					g.DrawString(LT("持ち物の売却"),x+20,yy);
					g.DrawString( LT("<0>/<1>個", apdat_.GetStoreItemNum()+"\t"+apdat_.GetStoreItemMax() ), endX, yy, 4 );
				}

				// Every row registers a touch area from x-1 to endX with the row index ORed into
				// the code, so a touch resolves to an index into aryList.
				surface.GameView.AddTouch(g,13,x-1,yy-1,endX-x+2, 14, 131072|i );

			// くじ
			}else if( pack.type_ == 7 && pack.GetInteger().IntValue() == 1 ){

				apdat_.DrawResident( g, x+6, yy+13, 1, 1, apdat_.characters_[10] );

				g.SetColor( color );
				g.DrawString( LT("くじを引く"), x + 20, yy );

				surface.GameView.AddTouch(g,13,x-1,yy-1,endX-x+2, 14, 131072|i );

			}else{
				// The price is fetched once here and reused by the price column below.
				long price = GetPrice(pack);

				bool isNew = false;
				bool isUnique = false;

				// アイテム
				if( pack.type_ == 1 || pack.type_ == 10 ){

					// Drawing a row sets read_ on its data, so being shown is what marks an entry
					// as seen; isNew still holds the new_ value read in the same frame.
					ItemData itemData = pack.GetItemData(true);
					itemData.read_ = true;
					isNew = itemData.new_;
					apdat_.DrawIcon( g, x, yy-3, itemData, false );

					isUnique = itemData.IsUnique();

					// Item and parts rows always carry option flag 16; plane rows carry it only on
					// the sell screen.
					surface.GameView.AddTouch(g,13,x-1,yy-1,rect[7]-10-x+2, 14, 131072|i, TouchOption.Create (16) );

				// 飛行機
				}else if( pack.type_ == 2 || pack.type_ == 5 ){

					AirplaneData planeData = pack.GetPlaneData(true);
					planeData.read_ = true;
					isNew = planeData.new_;
					apdat_.resCom_.DrawSeb( g, x, yy-1, 117, planeData.type_ );
					if( soushutsuMode ){
						surface.GameView.AddTouch(g,13,x-1,yy-1,rect[7]-10-x+2, 14, 131072|i, TouchOption.Create (16) );
					}else{
						surface.GameView.AddTouch(g,13,x-1,yy-1,rect[7]-10-x+2, 14, 131072|i );
					}

				// パーツ
				}else if( pack.type_ == 0 || pack.type_ == 4 ){

					// Type 0 is an owned Parts instance and type 4 is a catalog PartsData; owned
					// parts use the Parts overload of DrawIcon so the icon reflects that instance.
					Parts parts = (pack.type_==0)? pack.GetParts(): null;
					PartsData partsData = (parts!=null)? parts.GetData(): pack.GetPartsData();
					partsData.read_ = true;
					isNew = partsData.new_;
					if( parts != null ){
						apdat_.DrawIcon( g, x, yy-2, parts, false, true, true, true, (Airplane)null );
					}else{
						apdat_.DrawIcon( g, x, yy-2, partsData, false, (Airplane)null );
					}

					surface.GameView.AddTouch(g,13,x-1,yy-1,rect[7]-10-x+2, 14, 131072|i, TouchOption.Create (16) );

				}

				g.SetColor( color );
				// Plane list mode 1 replaces the name and price with spec values placed in the
				// same right-to-left columns as the header above.
				if (type_ == TYPE_PLANE_SHOP && mode_ == 1) {

					AirplaneData planeData = pack.GetPlaneData( true );
					int ss = 28;
					int ix = rect[7] - 6;
					int ix_now = ix;
					for (int j = 0; j < data.AirplaneData.MAINSPECKS.Length; j++) {
						int l = data.AirplaneData.MAINSPECKS[data.AirplaneData.MAINSPECKS.Length - 1 - j];
						g.DrawString (planeData.GetSpeck (l), ix_now - ss/2, yy, 2);
						ix_now -= ss;
					}

				} else {
					string name = pack.GetName ();
					// For type 2 the name comes from the plane's data rather than from the pack.
					if (pack.type_ == 2)
					{
						name = pack.GetPlaneData( true ).GetName();
					}
					g.DrawString (name, x+20, yy, 17);

					// Town shop rows with opt_[0] of zero or less show a stock status in red
					// instead of a price: items_[id][1] equal to 1 gives the restocking label,
					// anything else the sold-out label.
					if (type_ == TYPE_TOWN_SHOP && pack.opt_ [0] <= 0) {
						int id = pack.opt_ [1];
						town_.GetItemMax (id);

						if(town_.items_[id][1] == 1){
							g.SetColor (255, 0, 0);
							g.DrawString (LT ("入荷中"), rect [7] - 10, yy, 4);
						}else{
							g.SetColor (255, 0, 0);
							g.DrawString (LT ("売り切れ"), rect [7] - 10, yy, 4);
						}

					} else if (price > 0) {
						int wx = 0;
						if (type_ == TYPE_PLANE_SHOP) {
							wx = -(12);
						}
						g.SetColor (color);
						// An unaffordable price turns red, except on the sell screen where the
						// player receives money rather than spending it.
						if( soushutsuMode == false && apdat_.CheckMoney (price) == false){
							g.SetColor (255, 0, 0);
						}
						g.DrawString (MyFormBase.YEN (price), rect [7] - 10 + wx, yy, 4);
						// ランク
						if (pack.type_ == 1 || pack.type_ == 10) {
							int rank = pack.GetItemData (true).GetRank ();
							if (rank != -1) {
								apdat_.resCom_.DrawSeb (g, x+20+60 + 10, yy, 53, rank);
							}
						}
					}

					// A count is shown only for unique items with a positive opt_[0].
					if (pack.opt_ [0] > 0 && isUnique) {
						apdat_.DrawNumImage (g, 35, pack.opt_ [0], rect [7] - 60, yy + 1, 0, 4);
					}
				}

				// 入手済み
				if (type_ == TYPE_PLANE_SHOP) {
					AirplaneData planeData = pack.GetPlaneData (true);
					if (planeData.isAcquire_ == true) {
						// The acquired mark sits 8 px further left in mode 0, matching the
						// narrower row there.
						apdat_.resCom_.DrawSeb (g, rect [7] - 8 - (mode_ == 0 ? 8 : 0), yy-1, 90);
					}
				}
				if (isNew) {
					apdat_.DrawNew (g, x-6, yy-2, 0, 0.67f);
				}

				//整備中
				if( pack.type_ == 0)
				{
					Parts parts = pack.GetParts();
					if( parts !=null && parts.IsWorking() )
					{
						apdat_.resGame_.DrawSeb( g, rect[7]-15, yy-2,  55, 5 );
					}
				}
			}

			//矢印表示
			if( select && apdat_.IsTopForm(this)){
				apdat_.resCom_.seb[2].Draw( g, x-10, yy+6, apdat_.resCom_.img, -1 );
			}

			yy += add;
		}

		// Empty list: one message is centered in the list area, with an out-of-stock text for
		// buying and a nothing-to-buy text for selling.
		if (aryList.Size () == 0) {
			string str2;
			if( soushutsuMode == false ){
				str2 = LT("品切れです");
			}else{
				str2 = LT("買い取れる物がありません");
			}
			// yyy puts the text 14 px above the vertical middle of the list area. ddd is the text
			// width plus 20 for the icon, so a 100 px text gives ddd 120, the icon at x 68 and the
			// text at x 80, centered on 120.
			int yyy = rect [6] + rect [11] / 2 - 6 - 8;

			int ddd = g.GetFont (null).StringWidth (str2) + 20;
			apdat_.DrawResident (g, 120 - ddd / 2+8, yyy+12, 1, 1, chara_);

			g.SetColor (60, 100, 200);
			g.DrawString (str2, 120 - ddd / 2 + 20, yyy);

			surface.GameView.AddTouch(2,22,TouchOption.Create(2));
		}

		yy = rect [8] - 24;
		g.SetColor( main.AppData.COLOR_RULED_LINE );
		g.DrawLine (rect [9] + 2, yy, rect [7] - 3, yy, 1);

		yy += 6;

		// selectItem
		if (select_ < aryList.Size ()) {

			DataPack pack = (DataPack)aryList.ElementAt(select_);

			if( pack.type_ == -1 ){

				if( type_ == TYPE_PLANE_SHOP ){
					g.SetColor (60, 100, 200);
					g.DrawString (LT("タッチで売却する飛行機を選びます"), 120, GetBoxFooterY(rect[8]), 2);
				}

			// アイテム
			}else if( pack.type_ == 1 || pack.type_ == 10 ){

				// A shop item is often not owned, so item can be null; the rank then comes from
				// the item data.
				Item item = pack.GetItem(); // ｼｮｯﾌﾟのｱｲﾃﾑは持っていない事が多い
				ItemData itemData = pack.GetItemData( true );
				// Items in categories 1 and 5 skip the owned-count line.
				bool skip = (itemData.category_ == 1 || itemData.category_ == 5);
				int rank = item!=null? item.GetRank(): itemData.GetRank();

				if( rank != -1 ){
					g.SetColor (60, 100, 200);
					g.DrawString( LT("ランク"), rect [9] + 10, yy );
					apdat_.resCom_.DrawSeb( g, rect [9] + 10 + 36 + 10, yy, 53, rank );
				}
				if( skip == false){
					g.SetColor (Graphics.GetColorOfRGB (60, 100, 200));
					g.DrawString( LT("所有数"), 130, yy, 17 );
					int num = (int)itemData.GetStock ();
					g.SetColor (Graphics.GetColorOfRGB (30, 30, 30));
					g.DrawString( itemData.GetNumText( num ), rect [7] - 10, yy, 4 );
				}
				g.SetColor (60, 100, 200);
				g.DrawString2( itemData.explain_, 120, GetBoxFooterY(rect[8]), 2 );

			}else if( pack.type_ == 2 || pack.type_ == 5 ){

				Airplane plane = (pack.type_ == 2)? pack.GetPlane(): null;
				AirplaneData planeData = (plane != null)? plane.GetData(): pack.GetPlaneData();

				// Mode 0 lists strengths and weaknesses: a DEFSPECKS value above 100 is a
				// strength, below 100 a weakness, and exactly 100 goes in neither list.
				if (mode_ == 0) {

					int x0 = rect [9] + 5;
					int right = rect [7] - 55;
					int iy = x0;

					//得意苦手
					Vector specList = new Vector ();
					Vector compatiList = new Vector ();

					for (int i = 0; i < data.AirplaneData.DEFSPECKS.Length; i++) {
						int j = data.AirplaneData.DEFSPECKS [i];
						// An owned plane's own specs take priority over the catalog data.
						int z = plane != null ? plane.GetSpeck (j) : planeData.GetSpeck (j);
						// 得意な特性
						if (z > 100) {
							specList.AddElement (new JInteger (j));
						}
						// 苦手な特性
						if (z < 100) {
							compatiList.AddElement (new JInteger (j));
						}
					}
					g.SetColor (0, 200, 0);
					g.DrawString( LT("得意"), iy, yy );
					// Icons advance 15 px each (dy), after a 26 px label.
					int dy = 15;
					iy += 26;
					for (int i = 0; i < specList.Size (); i++) {
						int s = ((JInteger)specList.ElementAt (i)).IntValue ();
						int c = data.AirplaneData.SPECKICONS [s];
						if (c != -1) {
							apdat_.resCom_.DrawSeb (g, iy, yy-1, 86, c);
						}
						iy += dy;
					}
					// The weakness column starts at the middle, moved right 15 px for each
					// strength beyond three and left 15 px for each weakness beyond three. With
					// x0=10 and right=175 the middle is 92; five strengths give 122, and four
					// weaknesses then bring it to 107.
					iy = x0 + (right-x0)/2 + main.AppData.ClampMin(specList.Size ()-3,0)*dy;
					iy -= main.AppData.ClampMin(compatiList.Size ()-3,0)*dy;
					g.SetColor (255,0,0);
					g.DrawString( LT("苦手"), iy, yy );
					iy += 26;
					for (int i = 0; i < compatiList.Size (); i++) {
						int s = ((JInteger)compatiList.ElementAt (i)).IntValue ();
						int c = data.AirplaneData.SPECKICONS [s];
						if (c != -1) {
							apdat_.resCom_.DrawSeb (g, iy, yy-1, 86, c);
						}
						iy += dy;
					}

					// Specs 6 and 7 are shown at the right edge as two compatibility icons made by
					// GetCompatiFromValue; mode 1 draws the same pair after the name and price.
					apdat_.DrawWideAreaCompati (g, rect [7] - 5 - 20 - 21, yy - 2, true,
						data.AirplaneData.GetCompatiFromValue (plane!=null?plane.GetSpeck (6):planeData.GetSpeck (6) ),20);
					apdat_.DrawWideAreaCompati (g, rect [7] - 5 - 20, yy - 2, false,
						data.AirplaneData.GetCompatiFromValue ( plane!=null?plane.GetSpeck (7):planeData.GetSpeck (7) ),20);
				} else {
					// Mode 1 already shows specs in the list, so the detail line shows the name
					// and price instead.
					g.SetColor (60, 100, 200);
					g.DrawString (planeData.GetName (), rect [9] + 10, yy);

					long price = GetPrice (pack);
					g.SetColor (30, 30, 30);
					// The same affordability coloring as in the list applies here.
					if( soushutsuMode == false && apdat_.CheckMoney (price) == false){
						g.SetColor (255, 0, 0);
					}
					g.DrawString (MyFormBase.YEN (price), rect [7] - 55, yy, 4);

					apdat_.DrawWideAreaCompati (g, rect [7] - 5 - 20 - 21, yy - 2, true,
						data.AirplaneData.GetCompatiFromValue (plane!=null?plane.GetSpeck (6):planeData.GetSpeck (6) ),20);
					apdat_.DrawWideAreaCompati (g, rect [7] - 5 - 20, yy - 2, false,
						data.AirplaneData.GetCompatiFromValue ( plane!=null?plane.GetSpeck (7):planeData.GetSpeck (7) ),20);
				}

				g.SetColor (60, 100, 200);
				g.DrawString2(plane!=null?plane.GetExplain():planeData.GetExplain(),120,GetBoxFooterY(rect[8]),2);
			}else if( pack.type_ == 0 || pack.type_ == 4 ){

				// Owned parts pass the instance to DrawPartsInfo, catalog parts pass only the
				// data; the explanation always comes from the data.
				Parts parts = (pack.type_==0)? pack.GetParts(): null;
				PartsData partsData = (parts!=null)? parts.GetData(): pack.GetPartsData();

				if( parts != null ){
					DrawPartsInfo( g, rect[9]+5, yy, rect[7]-rect[9]-10, parts );
				}else{
					DrawPartsInfo( g, rect[9]+5, yy, rect[7]-rect[9]-10, partsData );
				}

				g.SetColor (60, 100, 200);
				g.DrawString2 (partsData.explain_, 120, GetBoxFooterY (rect [8]), 2);

			}
		}

		// Every shop except the town shop draws the banner at the end.
		if( type_ != TYPE_TOWN_SHOP ){
			apdat_.DrawAbfaraBanner( g );
		}

	// ワイロ商会
	}else if( type_ == TYPE_MEDAL_SHOP
		|| type_ == TYPE_MEDAL_SHOP2 ){

		// Medal shop: the default title is fixed, while the second medal shop uses chara_'s name
		// and a window 56 px shorter (169 instead of 225).
		string str = LT("ワイロ商会");
		int h = 225;

		if( type_ == TYPE_MEDAL_SHOP2 ){
			str = chara_.name_;
			h -= 56;
		}

		// The title is translated here through KairoText.LT, not through the form's LT.
		int[] rect = DrawWindow( g, 222, h, system.KairoText.LT(str), 9, 21, 23, 0 );

		apdat_.resGame_.DrawSebAnchor( g, 120, rect[0]+7+6, 93, 34 );

		// 挨拶
		string str2 = system.KairoText.LT("いらっしゃいませ");
		g.SetColor(255,255,255);
		g.DrawStringBold( str2, 120, rect[0]+7, Graphics.GetColorOfRGB(29, 171, 255), 2 );

		// 一覧リスト
		Vector aryList = aryList_[page_];
		// listX holds the running y of the next row despite its name; rows are 26 px high and 28
		// px apart.
		int listX = rect[0]+26;
		int listH = 26;
		int listD = listH+2;

		// 通常の一覧部分を表示するケース
		if (mode_ == 0 || (mode_ == 2 && frame_ < 1 || mode_ == 3 && frame_ >= 1)) {
			int alpha = 255;
			if( mode_ == 2 ){
				alpha = Graph.Easing(64, 64, 1, frame_, -60);
			}
			if( mode_ == 3 ){
				alpha = Graph.Easing(64, 255, 1, frame_-1, 60);
			}
			// Blending is switched on only when alpha is not 255, and is reset after the loop with
			// the same test so the render mode never leaks out of this section.
			if( alpha != 255 ){
				g.SetRenderMode(1,alpha,255-alpha);
			}
			for (int i=0; i<aryList.Size(); i++){
				DataPack pack = (DataPack)aryList.ElementAt(i);
				ItemData itemData = pack.GetItemData();
				itemData.read_ = true;
				bool select = (select_ == i);

				int x = rect[9]+5;
				int y = listX;
				int touchW = rect[10]-10;
				int touchH = listH;

				// pieceType is 1 for category entries whose data_[0][0] is 1, and picks the frame
				// pieceType*2 plus 1 if selected; a selected entry of that kind uses frame 3.
				int pieceType = (itemData.IsMedalshopCategory() && itemData.data_[0][0] == 1)? 1: 0;
				apdat_.resGame_.DrawSebAnchor (g, 120, y, 95, pieceType*2+(select? 1: 0), 2);

				int textX = x+5;
				int textY = y+(touchH-12)/2;
				int color = Graphics.GetColorOfRGB(30, 30, 30);
				if (mode_ == 0) {
					// Touch regions are added only in mode 0, so rows drawn during a transition
					// cannot be tapped.
					surface.GameView.AddTouch (g, 3, x, y, touchW, touchH, 131072 | i);
				}
				// アイコン追加
				apdat_.resGame_.DrawSebAnchor (g, textX + 1, textY - 6, 94, pieceType);

				// アイコン描画
				apdat_.DrawIcon (g, textX + 5, textY - 1, itemData, false);

				// Type 0 names are plain dark text; type 1 names are bold white with a blue
				// outline, or plain blue on devices that KairoPlugin reports as weak at drawing.
				if (pieceType == 0) {
					g.SetColor (color);
					g.DrawString (itemData.GetName (), textX + 30, textY);
				} else if (KairoPlugin.IsWeakDrawDevice () == true) {
					g.SetColor (0, 57, 221);
					g.DrawString (itemData.GetName (), textX + 30, textY);
				} else {
					g.SetColor(255,255,255);
					g.DrawStringBold(itemData.GetName(), textX+30, textY,Graphics.GetColorOfRGB(0, 57, 221));
				}

				// メダルの場合
				if( itemData.IsMedalshopCategory() == false )
				{
					int medal = itemData.GetMedalCost();

					apdat_.resCom_.DrawSeb(g, rect[7]-10-40, textY-3, 145);
					apdat_.DrawNumImage(g, apdat_.GetMedal()>=medal? 38: 41,
					                    medal, rect[7]-10, textY, 0, 4);
				}
				// NEW
				bool isNew = false;
				// A category row is flagged new if any entry in the page aryList_[data_[0][0]] is
				// new; item entries use new_, billing entries use Check(8), and the scan stops at
				// the first hit.
				if( itemData.IsMedalshopCategory() ){
					Vector ary = aryList_[itemData.data_[0][0]];
					for( int j=0;j<ary.Size()&&isNew==false;j++ ){
						DataPack childPack = (DataPack)ary.ElementAt(j);
						if( childPack == null ){
							continue;
						}
						if( childPack.type_ == 1 ){
							isNew = childPack.GetItemData().new_;
						} else if( childPack.type_ == 12 ){
							isNew = childPack.GetBillingItem().Check(8);
						}
					}
				}else{
					isNew = itemData.new_;
				}
				if(isNew){
					apdat_.DrawNew(g, textX - 6, textY - 2, 0, 0.67f);
				}

				// カーソル
				if( mode_ == 0 && select == true && apdat_.IsTopForm(this) ){
					apdat_.resCom_.seb[2].Draw( g, textX-10, textY+6, apdat_.resCom_.img, -1 );
				}
				listX += listD;
			}
			if( alpha != 255 ){
				g.SetRenderMode();
			}
		// 選んだ一覧の中身
		} else if (mode_ == 1 || (mode_ == 2 && frame_ >= 1 || mode_ == 3 && frame_ < 1)) {
			int alpha = 255;
			if( mode_ == 2 ){
				alpha = Graph.Easing(64, 255, 1, frame_-1, 60);
			}
			if( mode_ == 3 ){
				alpha = Graph.Easing(64, 64, 1, frame_, -60);
			}
			if( alpha != 255 ){
				g.SetRenderMode(1,alpha,255-alpha);
			}
			// Whether the contents are a pack list is decided only by the first non-null entry,
			// because the loop breaks after checking it; medalshopGroup_ 4 on a type 1 item makes
			// it a pack list.
			bool isPack = false;
			// カスタムパーツかどうか
			if( aryList.Size() > 0 ){
				for (int i=0; i<aryList.Size(); i++){
					DataPack pack = (DataPack)aryList.ElementAt(i);
					if( pack == null ){
						continue;
					}
					if( pack.type_ == 1 && pack.GetItemData(true).medalshopGroup_ == 4 ){
						isPack = true;
					}
					break;
				}
			}
			// Pack lists reuse the category-row style, with touches registered in mode 1.
			if( isPack ){
				for (int i=0; i<aryList.Size(); i++){
					DataPack pack = (DataPack)aryList.ElementAt(i);
					ItemData itemData = pack.GetItemData();
					itemData.read_ = true;
					bool select = (select_ == i);

					int x = rect[9]+5;
					int y = listX;
					int touchW = rect[10]-10;
					int touchH = listH;

					apdat_.resGame_.DrawSebAnchor (g, 120, y, 95, (select? 1: 0), 2);

					int textX = x+5;
					int textY = y+(touchH-12)/2;
					int color = Graphics.GetColorOfRGB(30, 30, 30);
					if( mode_ == 1 ){
						surface.GameView.AddTouch(g,3,x,y,touchW,touchH,131072|i);
					}
					// アイコン追加
					apdat_.resGame_.DrawSebAnchor( g, textX+1, textY-6, 94, 0 );

					// アイコン描画
					apdat_.DrawIcon(g, textX+5, textY-1, itemData, false);

					g.SetColor (color);
					g.DrawString (itemData.GetName (), textX + 30, textY);

					// New!表示
					if( itemData.new_ ){
						itemData.read_ = true;

						apdat_.DrawNew( g, textX - 6, textY - 2, 0, 0.67f);
					}

					// カーソル
					if( mode_ == 1 && select == true && apdat_.IsTopForm(this) ){
						apdat_.resCom_.seb[2].Draw( g, textX-10, textY+6, apdat_.resCom_.img, -1 );
					}
					listX += listD;
				}
			} else {
				// The catalog view: listX is moved up 1 then down 2 below, so catalog rows start
				// one pixel above the first row position.
				listX++;
				// Each visible row beyond seven adds 20 px to the catalog background, the same as
				// the row stride below; with SHOW_MEDALSHOP_H equal to 7 it stays at 34.
				int catalogH = 34 + (SHOW_MEDALSHOP_H-7) * 20;
				FillRect3 (g, rect[3]+8, rect[0]+23, 206, 110+catalogH, Graphics.GetColorOfRGB (212, 216, 231), Graphics.GetColorOfRGB (176, 185, 206), Graphics.GetColorOfRGB (255, 255, 255));
				FillRect (g, rect[3]+133, rect[0]+25, 77, 106+catalogH, Graphics.GetColorOfRGB (221, 224, 228));

				// The thin strip to the right of the list registers a scroll touch whose option
				// carries the entry count, the visible row count and the row code base.
				surface.GameView.AddTouch(g, 14, rect[7]+2, rect[6]+1
											, 3, rect[8]-rect[6]-20
											, 262144
											,TouchOption.Create(
												new int[]{ aryList.Size(), SHOW_MEDALSHOP_H, 131072 }
											)
											);

				listX -= 2;
				// 通常アイテム一覧
				for (int i = scrollValue_; i < scrollValue_+SHOW_MEDALSHOP_H; i++) {
					// 区切り線
					if (scrollValue_ < i) {
						DrawDotLine(g, rect[3]+12, listX, rect[1]-13, listX, Graphics.GetColorOfRGB(178, 198, 213));
					}
					if( i >= aryList.Size() ){
						break;
					}
					int x = rect[3]+20;
					int y = listX+4;

					// 選択中の項目
					if (i == select_) {
						FillRect(g, rect[3]+12, y-2, 198, 16, Graphics.GetColorOfRGB (144, 229, 201));
					}

					DataPack pack = (DataPack)aryList.ElementAt(i);

					bool isNew = false;
					bool isBillingMedal2 = false;

					// A null pack is drawn as a fixed bundle priced at 500, with its medal amount
					// from GetBonusFromPrice(500).
					if( pack == null ){
						int price = 500;
						int getMedal = MyInstall.GetInstance().GetBonusFromPrice (price);
						g.PushMatrix( Matrix.Scale(0.8f,0.8f,0,0) );
						apdat_.resCom_.DrawSeb( g, rect[3]+20, y-1, 145 );
						g.PopMatrix();
						int ix = rect[3] + 20 + 18;

						// 枚数
						ix = ix + 2;
						apdat_.DrawNumImage( g, 38, getMedal, ix, y, 0, 0 );
						ix = ix + 17;
						g.SetColor(79, 79, 79);
						g.DrawString( LT("枚"), ix, y, 1);

						// +
						ix = ix +14;
						g.SetColor(79, 79, 79);
						g.DrawString( "+", ix, y );
						ix = ix +8;

						g.PushMatrix( Matrix.Scale(0.5f,0.5f,0,0) );
						apdat_.resGame_.DrawSeb( g, ix, y-2, 106 );
						g.PopMatrix();
						ix = ix +16;

						g.SetColor(79, 79, 79);
						g.DrawString( LT("1本"), ix, y );

						// 値段
						g.SetColor(248, 248, 251);
						g.DrawStringBold( LT("￥<0>", MyFormBase.Comma(price) ) , rect [3] + 192, y, Graphics.GetColorOfRGB(29, 73, 156), 4  );

						system.form.FriendForm.resFriend_.DrawSeb (g, ix+20, y-4, 2, 1);

						// 有料ゲームつき
						ix = rect[3] + 192 - 16;
						// Subtracting loopCounter_/10%2 makes the badge bob by one pixel,
						// switching every 10 ticks.
						y = y - 1 - loopCounter_/10%2;
						g.PushMatrix( Matrix.Scale(0.67f,0.67f, 0,0) );
						// ix and y are handed over by ref, and the offsets that follow are applied
						// to the values the call leaves in them, inside the 0.67 scale.
						g.BeginLocalCoordination( ref ix, ref y );
						string badge = LT("有料ｹﾞｰﾑがついてくる!!");
						int strW = g.StringWidth(badge);
						apdat_.DrawFukidashiWindow(g, ix, y, strW-2, true );
						ix -= strW/2;
						y -= 15;
						g.SetColor(208, 214, 192);
						g.DrawString( badge, ix, y+1 );
						g.SetColor(55, 75, 255);
						g.DrawString( badge, ix, y );

						g.EndLocalCoordination();
						g.PopMatrix();

					} else if( pack.type_ == 1 ){
						ItemData itemData = pack.GetItemData();
						itemData.read_ = true;
						apdat_.DrawIcon( g, x, y-1, itemData, false );

						g.SetColor (79, 79, 79);
						g.DrawString( itemData.GetName(), x+20, y );

						if( itemData.IsMedalshopCategory() == false )
						{
							int medal = itemData.GetMedalCost();

							g.PushMatrix( Matrix.Scale(0.8f,0.8f,0,0) );
							apdat_.resCom_.DrawSeb (g, rect [7] - 10 - 40, y-1, 145);
							g.PopMatrix();
							apdat_.DrawNumImage (g, apdat_.GetMedal () >= medal ? 38 : 41,
							                    medal, rect [7] - 10, y, 0, 4);
						}
						isNew = itemData.new_;

					}else{
						BillingItem b = pack.GetBillingItem();
						string provisionType = b.GetProvisionType();
						// A medal product's name is split on "|" into the text before and after
						// the medal count, so such names must contain a "|" for temp[1] to exist.
						if( provisionType.Equals("medal") ){
							// メダル表示
							g.PushMatrix( Matrix.Scale(0.8f,0.8f,0,0) );
							apdat_.resCom_.DrawSeb( g, rect[3]+20, y-1, 145 );
							g.PopMatrix();
							string[] temp = StringUtil.Split(b.GetName(), "|");
							int ix = rect[3] + 20 + 18;

							int s1Width = g.StringWidth(temp[0]);
							g.SetColor(79, 79, 79);
							g.DrawString( temp[0], ix, y, 1);

							// 枚数
							ix = ix+s1Width + 25+2;
							apdat_.DrawNumImage (g, 38, b.GetProvisionValue(), ix, y, 0, 4);
							g.SetColor(79, 79, 79);
							g.DrawString( temp[1], ix+2, y, 1);

						}else{
							// Billing ids 20 and 21 get icon frames 0 and 1 and a bobbing marker,
							// and set isBillingMedal2, which keeps option flag 16 off their touch
							// region.
							if( b.id_ == 20 ){
								g.PushMatrix( Matrix.Scale(0.5f,0.5f,0,0) );
								apdat_.resCom_.DrawSeb( g, rect[3] + 20, y, 206, 0 );
								g.PopMatrix();
								isBillingMedal2 = true;
							}
							if( b.id_ == 21 ){
								g.PushMatrix( Matrix.Scale(0.5f,0.5f,0,0) );
								apdat_.resCom_.DrawSeb( g, rect[3] + 20, y, 206, 1 );
								g.PopMatrix();
								isBillingMedal2 = true;
							}

							g.SetColor(79, 79, 79);
							g.DrawString( b.GetName(), rect[3]+20+18, y, 1);

							if (b.id_ == 20 || b.id_ == 21) {
								apdat_.resCom_.DrawSebAnchor(g, rect[3]+120+loopCounter_/10%2, y, 44, 1, 16);
							}
						}

						// 値段
						if (b.GetState () != 0) {
							g.SetColor (255, 0, 0);
							g.DrawString (system.KairoText.LT ("売り切れ"), rect [3] + 192, y, 4);
						} else {
							g.SetColor(248, 248, 251);

							if( StringEx.Length( b.GetPrice () ) > 0 && cfg.MyConfig.LTCHECK == false ){
								g.DrawStringBold (b.GetPrice (), rect [3] + 192, y, Graphics.GetColorOfRGB(29, 73, 156), 4);
							}else{
								g.DrawStringBold (LT ("販売中"), rect [3] + 192, y, Graphics.GetColorOfRGB(29, 73, 156), 4);
							}
						}

					}
					if( isNew ){
						apdat_.DrawNew(g, x-6, y-2, 0, 0.67f);
					}
					// The touch area spans the row with extra margins; flag 16 is added only for
					// real entries that are not ids 20 or 21.
					TouchOption option = TouchOption.Create().Margin(40, 0, 10, 10);
					if (isBillingMedal2 == false && pack != null) {
						option.Flag(16);
					}
					surface.GameView.AddTouch (g, 13, rect [3] + 12, listX, 198, 16, 131072 | i, option);
					if (mode_ == 1 && i == select_) {
						apdat_.resCom_.seb[2].Draw (g, x - 10, y + 6, apdat_.resCom_.img, -1);
					}
					listX += 20;
				}
			}
			if( alpha != 255 ){
				g.SetRenderMode();
			}
		}

		// アイテム情報
		// ウィンドウ描画
		int boxX = rect[3]+8;
		// The info box sits 4 px above rect[2] and is 205 by 37.
		int boxW = 205;
		int boxH = 37;
		int boxY = rect[2] - boxH - 4;
		apdat_.DrawBox( g, boxX, boxY, boxX+boxW, boxY+boxH );

		// 解説
		string str3 = system.KairoText.LT("ﾌﾌﾌﾌ。\nどれにします");
		// The shopkeeper's default line is replaced only in mode 1: an empty string for the bundle
		// row, the item explanation, or the billing explanation.
		if( mode_ == 1 && select_ < aryList.Size()) {
			DataPack pack = (DataPack)aryList.ElementAt(select_);
			if( pack == null ){
				str3 = string.Empty;
			}else if( pack.type_ == 1 ){
				str3 = pack.GetItemData().explain_;
			}else if( pack.type_ == 12 ){
				BillingItem bi = pack.GetBillingItem();
				str3 = bi.GetExplain();

				// Medal products that pass Check(1) get a validity notice when MyCoin reports an
				// expiry other than -1.
				if (bi.Check (1) && MyCoin.GetInstance().GetExpireDays() != -1) {
					str3 = LT ("購入したメダルは\n有効期間６ヶ月です");
				}
				if (bi.id_ == 20 || bi.id_ == 21) {
					// Billing ids 20 and 21 get their own text; platform 3 uses the version
					// without the monthly prefix.
					if (main.AppData.GetPlatform () != 3) {
						str3 = LT ("月額:お得な特典が盛りだくさん\n詳しくはタッチしてみてね");
					} else {
						str3 = LT ("お得な特典が盛りだくさん\n詳しくはタッチしてみてね");
					}
				}
			}
		}
		// During transitions no text is drawn, which keeps the old explanation from flashing while
		// the lists switch.
		if( mode_ == 2 || mode_ == 3 )
		{
			str3 = null;
		}
		if (str3 != null) {
			TextLayout.Draw(g, str3, boxX + 5, boxY, boxW - 20-10, boxH, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
		}

		// アイコン描画
		g.SetClip(boxX+3,boxY+3,boxW-6,boxH-6);
		if( type_ == TYPE_MEDAL_SHOP ){
			apdat_.resBilling_.DrawSeb(g, boxX+boxW-12, boxY+boxH+4, 0,1 );
		}else{
			apdat_.DrawResident( g, boxX+boxW - 12, boxY+boxH+4, 0, 0, apdat_.characters_[31] );
		}
		g.ClearClip();

		// デバッグ用
		if( kairo.common.cfg.Config.DEBUG ){
			int debugLeft = rect[3] - 5;
			int debugRight = rect[1] + 5;
			int debugBottom = rect[0] - 20;
			int debugY = debugBottom - 24;
			apdat_.DrawBox( g, debugLeft, debugY, debugRight, debugBottom);
			g.SetColor(0, 0, 0);

			int[] res = DrawCommand(g, LT("過去の購入履歴"), debugLeft+(debugRight-debugLeft)/2 - 55, debugY+6, 2, select2_==0, 1, false);
			surface.GameView.AddTouch (g, 2, res[0], res[1], res[2], res[3], 786432, TouchOption.Create ().Margin (30, 12, 20, 20).Keys (33554432));
			res = DrawCommand (g, LT("現在の購入状態"), debugLeft+(debugRight-debugLeft)/2 + 55, debugY+6, 2, select2_==1, 1, false);
			surface.GameView.AddTouch (g, 2, res[0], res[1], res[2], res[3], 786433, TouchOption.Create ().Margin (12, 30, 20, 20).Keys (33554432));
		}

		// 購入履歴
		int billingFlag = 0;
		// A second history button is shown only in mode 1 when the first entry is a billing item
		// (type 12).
		if (mode_ == 1 && aryList.Size() > 0 && aryList.ElementAt(0) != null
			&& ((DataPack)aryList.ElementAt(0)).type_ == 12) {
			billingFlag = 1;
		}
		// The medal history button is half of rect[4] wide; when it stands alone it is widened by
		// 20 and centered on 120, so rect[4]=200 gives a 120 px button at x 60. With the second
		// button it keeps its width and the second one starts 1 px before its right edge and
		// reaches rect[1].
		int history_w = rect[4]/2;
		int history_x = rect[3];
		int history_h = 24;
		int history_y = rect[2] + 3;
		int history_by = history_y + 6+1;
		if (billingFlag == 0) {
			history_w = history_w + 20;
			history_x = 120 - history_w/2;
		}

		g.PushFont(10);
		apdat_.DrawRirekiBox(g, history_x, history_y, history_w);
		g.SetColor(0, 0, 0);
		g.DrawString(LT("<pic=medal>メダルの購入履歴"), history_x+history_w/2, history_by, 2);
		surface.GameView.AddTouch(g,2,history_x+3,history_y+3,history_w-6,history_h-6,1507328,TouchOption.Create(256).Keys(67108864));

		if (billingFlag == 1)
		{
			history_x = history_x + history_w-1;
			history_w = rect[1] - history_x;

			apdat_.DrawRirekiBox(g, history_x, history_y, history_w);
			g.SetColor(60, 60, 0);
			g.DrawString(LT("届かない場合はコチラ"), history_x+history_w/2, history_by, 2);
			surface.GameView.AddTouch(g,2,history_x+3,history_y+3,history_w-6,history_h-6,1507329,TouchOption.Create(256).Keys(134217728));
		}
		g.PopFont();

		//通信中
		if (thState_ != 0) {
			apdat_.DrawConnecting(g,120,120);
		}

	}else if( type_ == TYPE_REPAIR_FINISH ){

		// The repair result draws nothing unless this form is on top.
		if( !apdat_.IsTopForm(this) ){
			return;
		}

		string str = LT("機体の修理");
		apdat_.DrawWindow( g, 200, 170, 0, str );
		apdat_.DrawBox(g, 25, 54, 212, 183);

		int eventType = eventIds_[page_];
		int by = 56;
		// The background comes from the event resource chosen by eventIds_[page_].
		resEvents_[eventType].seb[0].DrawFrame(g, 29, by+2, resEvents_[eventType].img, 0, -1);
		g.SetClip(30,by+2+1,177,78);
		int by2 = by+42;
		by2 += 24;

		int x = 120;
		int y2 = by2+2;
		apdat_.DrawAirplane(g, x, y2, 0, 2, airplane_, 0, (data.Character)null, 3, 100, true, 0, false);

		g.ClearClip();
		// In mode 0 the repair effect starts at frame_ 8 and advances one frame every two ticks
		// (frame_ 14 shows frame 3), stopping after its last frame.
		if( mode_ == 0 && frame_ >= 8 ){
			int alp = (frame_-8)/2;
			if (alp < apdat_.resEffect_.seb [131].GetMaxFrame ()) {
				apdat_.resEffect_.DrawSeb(g, x, y2 - 20, 131, alp);
			}
		}

		// The two side animations move only in mode 2, starting 20 frames in and wrapping at the
		// sprite's frame count; in other modes they hold frame 0.
		int frame = 0;
		if( mode_ == 2 ){
			frame = (20+frame_)%resEvents_[eventType].seb[2].GetMaxFrame();
		}
		resEvents_[eventType].DrawSeb(g, 60, by+80, 2, frame);
		resEvents_[eventType].DrawSeb(g, 180, by+80, 3, frame);

		by2 = by + 90;
		int hw = 50;
		g.SetColor (60, 100, 200);
		g.DrawString(LT("耐久度"), 120-hw, by2);
		// The durability number uses style 171 below 30 percent of the maximum and 170 otherwise;
		// a maximum of 250 gives a threshold of 75.
		apdat_.DrawNumImage( g, airplane_.durability_ < airplane_.GetDurabilityMax(true)*30/100? 171: 170,
		                    airplane_.durability_, 120+hw, by2, 0, 4 );
		by2 += 16;
		int gw = 120;
		apdat_.DrawDurabilityGauge(g, 120-gw/2, by2, gw, airplane_);
		by2 += 16;

		if( mode_ == 2 ){
			g.SetColor(37,35,54);
			g.DrawString( LT("修理が完了しました!!"), 120, by+145-14, 2 );
		}

		g.ClearClip();

		// switch1_ turns on the animated prompt at the lower right.
		if( switch1_ ){
			apdat_.resCom_.seb[42].Frame();
			apdat_.resCom_.seb[42].Draw( g, 203, by+145, apdat_.resCom_.img, -1 );
		}

		surface.GameView.AddTouch(2);
	}else if( type_ == TYPE_EQUIP_PARTS || type_ == TYPE_EQUIP_ARMS ){

		// Each page of ary1_ is an object[] holding a JInteger category and a Vector of parts.
		int[] rect = DrawWindow(g, 222, 226, LT("パーツの装着"), 8, 24, 21, 4, page_, ary1_.Size() );
		// 一覧
		object[] pack = (object[])ary1_.ElementAt(page_);	// 情報[カテゴリ][リスト]
		Parts parts = DrawPartsTable (g, rect, ((JInteger)pack[0]).IntValue(), (Vector)pack[1], tabs_[tab_], airplane_, true);

		// 積載量
		int yy = GetBoxFooterY ( rect [8] );
		// The parts returned by the table are dropped when the plane cannot equip them, so the
		// payload preview then shows no added parts.
		if( airplane_.CheckEquipPossible (parts) == false) {
			parts = null;
		}
		apdat_.DrawPayload(g, data.AirplaneData.SPECKNAMES[8],
			rect [9], yy, rect [7] - 36,
			airplane_.GetWeightParts(), airplane_.GetWeightArms(),airplane_.GetSpeck(8),
			parts_, parts, true, type_ == TYPE_EQUIP_ARMS? 1: 0, true );

	}else if( type_ == TYPE_FIELD_SELECT || type_ == TYPE_BELL_FIELD ){

		// In mode 1 touch registration is turned off for this frame, so the AddTouch calls below
		// register nothing while the choice is being carried out.
		if( mode_ == 1 ){
			view_.SetTouchRegistEnable (false);
		}

		string str;
		if (type_ == TYPE_FIELD_SELECT) {
			str = LT ("どこに行きますか？");
		} else {
			str = LT ("どこで鳴らしますか？");
		}
		int[] rect = DrawWindow (g, 218, 188, str, 8, 26, 21, 4);

		int x = rect [9] + 10;
		int y = GetBoxHeaderY (rect [6]);
		apdat_.DrawChatButton (g, rect [3], rect [0] - 23);

		g.SetColor (60, 100, 200);

		// int.MaxValue means no selected row is on screen; the arrow is drawn only when the loop
		// sets a real position.
		int cursorX = int.MaxValue;
		int cursorY = int.MaxValue;

		// カード所持状況
		g.SetColor (60, 100, 200);
		g.DrawString( LT("手持ちのカード"), rect [9] + 10, y );

		int cardY = y;
		int cardDist = 14;
		int cardMargin = 5;
		// The card box is sized for four cards: 14*4+12+5*2 = 78 px wide, ending at rect[7].
		apdat_.DrawBox(g, rect[7] - cardDist*4 - 12 - cardMargin*2, cardY - 5,
		               rect[7], cardY + 12 + 5 );
		// Cards are drawn from the last element backwards, each 14 px further left, so the last
		// card in the list sits at the right edge.
		for (int i = 0; i < apdat_.cards_.Size (); i++) {
			Card card = (Card)apdat_.cards_.ElementAt (apdat_.cards_.Size () - 1 - i);
			int cardX = rect [7] - cardMargin - i*cardDist;
			// カードのアイコンを描画
			apdat_.DrawCardMini (g, cardX, cardY - 1, card.type_, card.value_, 4);
		}

		int hh = 20;
		int diff = hh + 9;

		// qlist1_[page_] holds area ids for this page; -1 stands for a row with no area, drawn as
		// a plain bar with an icon.
		int[] areas = qlist1_[page_];
		// 一覧
		DrawScroll (g, rect, areas.Length, 4, 0, 131072);
		y = rect [6] + 10;
		for(int i = scrollValue_; i < scrollValue_+4; i++ ){
			if( i >= areas.Length ){
				break;
			}

			AreaData area = null;
			if( areas[i] != -1 ){
				area = apdat_.areaData_[areas[i]];
			}

			if (select_ == i) {
				cursorX = x - 6;
				cursorY = y + 10;
			}

			int itemL = rect[9] + 10;
			int itemR = rect[7] - 10;

			if( area == null ){

				int[] rects = DrawFieldBarImage( g, x, y, itemR-itemL, 11 );

				bool select = (select_ == i);
				g.PushMatrix( Matrix.Scale(0.5f,0.5f, 0,0) );
				// The selected placeholder's icon is tinted through a pushed blend mode, popped
				// right after drawing.
				if (select) {
					g.PushBlendMode (1, 0, 129, 255, 64);
				}
				apdat_.resCom_.DrawSeb(g, itemL+(itemR-itemL)/2, rects[1]+6, 222);
				if (select) {
					g.PopBlendMode ();
				}
				g.PopMatrix();
				surface.GameView.AddTouch(g,13,itemL-1,y-1,itemR-itemL+2, hh+2, 131072|i );

			}else{

				DrawFieldBar( g, itemL, y,
				             itemR-itemL, area, select_ == i, true );
				// Normal areas show a marker for state_ 2 and a cleared badge when every stage has
				// an achieveRatio_ of at least 10000; one stage below that stops the check.
				if( area.IsChallenge() == false ){
					if(area.state_ == 2){
						apdat_.resCom_.DrawSeb( g, itemR - 30, y-3, 143 );
					}

					// クリア済?
					bool isClear = true;
					for(int j = 0; j < area.stages_.Length;j++ ){
						StageData stage = apdat_.stageData_[area.stages_[j]];
						if( stage.achieveRatio_ < 10000 ){
							isClear = false;
							break;
						}
					}
					if( isClear ){
						apdat_.resGame_.DrawSeb( g, itemL+8, y+20, 42, 2 );
					}
				}

				// Challenge areas: when CHALLENGE_CLOSE is 0 and mode_ is 0 the ticket slots are
				// drawn, filled for j below the current ticket count, plus a refill timer while
				// tickets are below the maximum.
				if( area.IsChallenge() ){
					if( (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] == 0 && mode_ == 0 )
					{
						int ticketMax = apdat_.GetChallengeTicketMax();
						for (int j = 0; j < ticketMax; j++) {
							int tx = itemL + 2 + j*16;
							int ty = y-1;
							apdat_.resGame_.DrawSeb ( g, tx, ty, 110, (j< (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET]? 1: 0) );
						}
						// 回復用タイマー
						if( (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] < apdat_.GetChallengeTicketMax() ){
							// Ticket state is updated before the timer is computed, so the count
							// and the lngs[36] start time are current.
							apdat_.UpdateChallengeTicket();

							// Time left is 36,000,000 ms (ten hours) minus the time since
							// lngs[36]; it is not clamped here.
							long t = 36000000L
							      - (main.AppData.GetTimeMillis()-(long)apdat_.save_.lngs[36]);

							g.PushFont(7);
							g.SetColor(255,255,255);
							g.DrawStringBold( LT("発券まで"), itemR-5, y+4-2, Graphics.GetColorOfRGB(60, 100, 200), 4 );
							g.SetColor( 255,255,255 );
							apdat_.DrawTimeDigital(g, itemR-5, y+4+7, t, 4, false );
							g.PopFont();
						}
					}else if( (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] == 1 || mode_ == 1 )
					{
						int[] rects = apdat_.resGame_.seb[91].GetSprite( 0, 0 );
						int picW = main.AppData.ClampMax( itemR - itemL, rects[4] );
						if( mode_ == 0 ){
							g.DrawScaledImage( apdat_.resGame_.img[rects[1]], itemL, y, itemR-itemL, rects[5], rects[2], rects[3], picW, rects[5] );

							apdat_.UpdateChallengeTicket();

							// Drawing the closed bar can reopen the challenge: once a ticket
							// exists CHALLENGE_CLOSE is written back to 0, and the timer shows
							// zero.
							if( (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] > 0 ){
								apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_CLOSE] = (SecureInt)0;
							}

							long t = 36000000L
							      - (main.AppData.GetTimeMillis()-(long)apdat_.save_.lngs[36]);
							if( (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET] > 0){
								t = 0;
							}

							int ticketMax = apdat_.GetChallengeTicketMax();
							for (int j = 0; j < ticketMax; j++) {
								int tx = itemL + 2 + j*16;
								int ty = y-1;
								apdat_.resGame_.DrawSeb ( g, tx, ty, 110, (j< (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET]? 1: 0) );
							}

							g.PushFont ( 10 );
							// 再開まで
							g.SetColor(1,1,1);
							if( select_ == i ){
								g.SetColor(main.AppData.COLOR_SELECT_BG);
							}
							g.DrawString(LF(",-5"), LT("再開まで"), itemR-45-30, y+5, 4);
							g.DrawString(main.AppData.GetTimeTextUnit(t), itemR-45, y+5, 4);
							int medal = apdat_.GetChallengeMedal();
							apdat_.resCom_.DrawSebAnchor( g, itemR-22, y+1, 145, 4 );
							// The medal cost number is style 38 when the player holds at least
							// that many medals, 41 otherwise.
							apdat_.DrawNumImage(g, medal<=apdat_.GetMedal()?38:41, medal
							                    , itemR-3, y+4
							                    , 0, 4);

							g.PopFont();
						}else{
							int ticketMax = apdat_.GetChallengeTicketMax();
							for (int j = 0; j < ticketMax; j++) {
								int tx = itemL + 2 + j*16;
								int ty = y-1;
								apdat_.resGame_.DrawSeb ( g, tx, ty, 110, (j< (int)apdat_.save_.ints[main.AppData.SAVEI_CHALLENGE_TICKET]? 1: 0) );
							}
							// In mode 1 the closed image splits into two halves that slide apart:
							// d2 = max((frame_-2)/2, 0). With rects[5]=20 and frame_ 6, d2 is 2,
							// so the top half is 8 high with its image drawn 2 px up, and the
							// bottom half starts at y+12, 8 high, with its image drawn 2 px down.
							for (int k = 0; k < 2; k++) {
								float d2 = main.AppData.ClampMin((frame_-2)/2f, 0f);
								if (k == 0) {
									d2 *= -1;
								}
								float h3 = y;
								float h2 = rects[5];
								if (k == 0) {
									h2 = rects[5]/2 + d2;
								}else{
									h3 = y + rects[5] - rects[5]/2 + d2;
									h2 = y + rects[5] - h3;
								}

								// The top half adds a translucent black strip and then a dark
								// strip along its clip area; the bottom half adds a bright strip
								// once the halves are half a pixel apart.
								if (k == 0) {
									g.SetRenderMode (1, 128, 127);
									g.SetColor (0, 0, 0);
									if (h2+1 > 0) {
										g.FillRect (itemL, h3, itemR-itemL, h2+1);
									}
									g.SetRenderMode ();
									g.SetColor (120, 106, 18);
									if (h2+0.5f > 0) {
										g.FillRect (itemL, h3, itemR-itemL, h2+0.5f);
									}
								} else if (k == 1 && d2 >= 0.5f && h2 > 0){
									g.SetColor (255, 250, 90);
									g.FillRect (itemL, h3-0.5f, itemR-itemL, h2);
								}
								// A half that has shrunk to nothing is skipped before clipping, so
								// no empty clip is pushed.
								if (h2 <= 0) {
									continue;
								}
								// Each ClipRect is paired with the PopClip at the end of the same
								// pass.
								g.ClipRect (itemL, h3, itemR-itemL, h2, true);

								g.DrawScaledImage( apdat_.resGame_.img[rects[1]], itemL, y+d2, itemR-itemL, rects[5], rects[2], rects[3], picW, rects[5] );
								g.PushMatrix( Matrix.Scale(0.5f,0.5f, 0,0) );
								apdat_.resGame_.DrawSeb( g, itemL+5, y+4.5f+d2, 92 );
								g.PopMatrix();
								g.PopClip();
							}
						}
					}
				}

				// Real areas always register a touch, whatever their challenge state.
				surface.GameView.AddTouch(g,13,itemL-1,y-1,itemR-itemL+2, hh+2, 131072|i );
			}

			y += diff;
		}
		if( mode_ == 0 && apdat_.IsTopForm(this) && cursorX != int.MaxValue){
			apdat_.resCom_.seb[2].Draw( g, cursorX, cursorY, apdat_.resCom_.img, -1 );
		}

		// エリアの詳細情報
		y = GetBoxFooterY (rect [8]);
		// The footer shows town details for the selected area; bell fields, areas with no town and
		// towns with state_ 0 show a prompt instead.
		if( select_ < areas.Length ){
			AreaData area = null;
			if( areas[select_] != -1){
				area = apdat_.areaData_[areas[select_]];
			}
			TownData town = (area!=null)? area.GetTown(): null;
			if( town == null || town.state_ == 0 || type_ == TYPE_BELL_FIELD ){
				g.SetColor (60, 100, 200);
				g.DrawString( LT("エリアを選んでください"), 120, y, 2 );
			}else{

				apdat_.DrawResident( g, rect[9]+8, y+14, 1, 1,
				                   apdat_.characters_[town.chara_] );
				if( town.arrivalNoticeMsg_ ){
					int fukidashix = rect[9] + 20;
					// The notice bubble bobs by a pixel every 6 ticks.
					int fukidashiy = y-loopCounter_/6%2;
					apdat_.DrawSideFukidashi( g, fukidashix, fukidashiy-3, 147-fukidashix );
					g.SetColor (30, 30, 30);
					g.DrawString( LT("掘り出し物アリ!!"), fukidashix+8, fukidashiy );
				}else{
					g.SetColor (30, 30, 30);
					g.DrawString (town.name_, rect [9] + 20, y);
				}

				g.SetColor (60, 100, 200);
				g.DrawString( LT("発展度"), 155, y );
				int growth = town.GetGrowth ();
				g.SetColor (30, 30, 30);
				// Growth is stored in hundredths of a percent, so 5500 shows as 55%.
				g.DrawString (growth/100 + "%", rect [7], y, 4);

				// 村の情報ボタン
				y = rect[2] + 3;
				g.PushFont( 10 );
				int w = 100;
				int bx = 120 - w/2;
				int bh = 24;

				int by = y + 6+1;

				apdat_.DrawRirekiBox(g, bx, y, w);

				string info = LT("村の情報");
				int infoW = g.StringWidth(info) + 22;

				int sx = bx + w/2 - infoW/2;

				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				apdat_.resMapChip_.DrawSeb(g, sx, by+4, 10, 0);
				g.PopMatrix();

				sx = sx + 22;

				g.SetColor(0, 0, 0);
				g.DrawString(info, sx, by);
				surface.GameView.AddTouch(g, 2, bx + 3, y + 3, w - 6, bh - 6, 1507328, TouchOption.Create().Keys(33554432));

				g.PopFont();

			}

		}
	}else if( type_ == TYPE_STAGE_SELECT
		|| type_ == TYPE_BELL_STAGE
		|| type_ == TYPE_CHALLENGE_AREA ){

		string str = null;
		if (type_ == TYPE_STAGE_SELECT) {
			str = LT ("どこに行きますか？");
		} else if (type_ == TYPE_BELL_STAGE) {
			str = LT ("どこで鳴らしますか？");
		} else if (type_ == TYPE_CHALLENGE_AREA) {
			str = area_.name_;
		}

		if( type_ == TYPE_CHALLENGE_AREA && mode_ == 1 ){
			view_.SetTouchRegistEnable (false);
		}

		// The challenge area window is 25 px taller.
		int h = 186;
		if ( type_ == TYPE_CHALLENGE_AREA) {
			h += 25;
		}
		int[] rect = DrawWindow (g, 218, h, str, 8, 8, 21, 0, page_, list1_.Length);

		int textX = rect [9] + 10;

		int cx, cy;
		TownData townData = area_.GetTown ();
		int itemX = rect [9] + 2;
		int itemW = rect [7] - itemX - 4;
		int itemH = 20;
		int itemY = rect [6] + 7;
		DrawFieldBarImage (g, itemX, itemY, itemW, area_, true);

		// Areas 61, 62 and 63 get a bobbing bubble whose text is split on ',' into two parts with
		// icons drawn between them; offset reserves 44 px for three 14 px item icons or 19 px for
		// the single medal sprite.
		if( area_.IsGuerrilla() ){
			string str2 = null;
			int offset = 0;
			if( area_.id_ == 61 ){
				offset = 44;
				str2 = LT("倒して,Get!!");
			}
			if( area_.id_ == 63 ){
				offset = 19;
				str2 = LT("倒して,Get!!");
			}
			if( area_.id_ == 62 ){
				offset = 44;
				str2 = LT("高く売れる,Get!!");
			}
			if(str2 != null){
				string[] temp2 = str2.Split(',');
				g.PushMatrix(Matrix.Scale(0.67f,0.67f, 0,0));
				int xx = itemX + 30;
				int yy = itemY-loopCounter_/10%2;
				g.BeginLocalCoordination( ref xx, ref yy );
				// The bubble width is both text widths plus the icon space, and the text starts
				// half of that left of xx so it is centered.
				int w = g.StringWidth(temp2[0]) + offset + g.StringWidth(temp2[1]);
				apdat_.DrawFukidashiWindow(g, xx, yy, w-2, true );

				xx -= w/2;
				yy -= 15;
				for(int i=0;i< 2;i++ ){
					g.SetColor(208, 214, 192);
					g.DrawString( temp2[i], xx, yy+1 );
					g.SetColor(55, 75, 255);
					g.DrawString( temp2[i], xx, yy );
					xx = xx + g.StringWidth(temp2[i]);
					if( i == 0 ){
						xx = xx + 1;
						if( area_.id_ == 61 ){
							for(int j=0; j<3;j++ ){
								apdat_.DrawIcon(g, xx + 14*j, yy-1, apdat_.itemData_[127+j], false );
							}
						}
						if( area_.id_ == 63 ){
							apdat_.resCom_.DrawSeb(g, xx, yy-4, 145, 0 );
						}
						if( area_.id_ == 62 ){
							for(int j=0; j<3;j++ ){
								apdat_.DrawIcon(g, xx + 14*j, yy-1, apdat_.itemData_[123+j], false );
							}
						}
						xx = xx + offset;
					}
				}
				g.EndLocalCoordination();
				g.PopMatrix();
			}
		}

		// The stage chain places arrowNum markers 19 px wide with 5 px gaps and fills the rest
		// with 7 px dots. With itemW 200 and four stages, lineSumW is 91, the free space is 89,
		// dotNum is 89/12/3 = 2, the chain is 163 px wide and starts at x 39.
		int stageW = 19;
		int dotW = 7;
		int gap = 5;
		int stageNum = list1_.Length;
		if (type_ == TYPE_CHALLENGE_AREA) {
			stageNum = 3;
		}
		int arrowNum = area_.stages_.Length;
		if (type_ == TYPE_CHALLENGE_AREA) {
			arrowNum = 3;
		}
		int lineSumW = arrowNum * stageW + (arrowNum - 1) * gap;

		int space = itemW - 20;
		space -= lineSumW;
		int dotNum = 0;
		if (arrowNum >= 2) {
			dotNum = space / (dotW + gap)/(arrowNum - 1);
		}

		space = lineSumW + dotNum * (dotW + gap)*(arrowNum - 1);

		int cursorX = 0;
		int cursorY = 0;
		int mapCursorX = int.MaxValue;
		int mapCursorY = int.MaxValue;
		int dotLineDrawA = 255;
		// Each locked stage, and each dot leading to a locked stage, lowers dotLineDrawA by
		// 256/(dotNum+1); with two dots the step is 85, so the chain fades over a locked section
		// and disappears once the alpha reaches 0.
		int dotLineDrawNum = 256/(dotNum+1);

		cx = 120 - space/2;
		cy = itemY + itemH - 3;

		for (int i = 0; i < stageNum; ++i) {
			StageData stage =  null;
			if(i < list1_.Length) {
				stage = apdat_.stageData_[list1_[i]];
			}
			if( stage == null || stage.state_ == 0 ){
				dotLineDrawA -= dotLineDrawNum;
			}
			if( dotLineDrawA > 0 ){
				if( dotLineDrawA != 255 ){
					g.SetRenderMode(1, dotLineDrawA, 255-dotLineDrawA);
				}
				int ix = cx + stageW/2;
				apdat_.resGame_.DrawSeb (g, ix, cy, 39, 0);
				if( stage != null && stage.state_ == 2 ){
					int rank = stage.achieveRatio_ / 100 * 2 / 100;
					apdat_.resGame_.DrawSeb (g, ix, cy - 3, 42, rank);
				}

				// list5_ keeps each marker's center x so the level labels drawn in the next loop
				// can be centered on them; it is created on first use with stageNum entries.
				if( list5_ == null ){
					list5_ = new int[stageNum];
				}
				list5_[i] = ix;

				// The town icon is shown above the stage that is this area's town stage when the
				// town's state_ is 1.
				if( townData != null && townData.GetStage() == stage && townData.state_ == 1 )
				{
					mapCursorX = cx + stageW/2;
					mapCursorY = itemY + itemH/2;
				}

				if( i < list1_.Length ){
					// Only real stages take touches; challenge padding up to three markers has
					// none. The code is 917504 with the stage index ORed in.
					surface.GameView.AddTouch(g,3,cx-4,itemY-4,stageW+8,itemH+8,917504|i,TouchOption.Create(16));
				}
				if( dotLineDrawA != 255 ){
					g.SetRenderMode();
				}
			}

			// The stage cursor follows page_, not select_.
			if( page_ == i ){
				cursorX = cx + stageW/2;
				cursorY = itemY + itemH/2;
			}

			cx += stageW + gap;
			if (i + 1 < stageNum) {
				StageData nextStage = null;
				if( i + 1 < list1_.Length) {
					nextStage = apdat_.stageData_[list1_[i+1]];
				}
				for( int j=0;j < dotNum;j++ ){
					if( nextStage == null || nextStage.state_ == 0 ){
						dotLineDrawA -= dotLineDrawNum;
					}

					if( dotLineDrawA > 0 ){

						if( dotLineDrawA != 255 ){
							g.SetRenderMode(1, dotLineDrawA, 255-dotLineDrawA);
						}
						int lx = cx+dotW/2;
						apdat_.resGame_.DrawSeb (g, lx, cy, 39, 1);
						if( dotLineDrawA != 255 ){
							g.SetRenderMode();
						}

					}
					cx += dotW + gap;
				}
			}

		}

		// カーソル描画
		if( mode_ == 0 ){
			apdat_.resGame_.DrawSeb( g, cursorX, cursorY, 38, loopCounter_/2%apdat_.resGame_.seb[38].GetMaxFrame() );
		}

		if( mapCursorX != int.MaxValue){
			int townX = mapCursorX+8;
			int townY = mapCursorY-18;
			int townW = 16;
			int townH = 16;
			apdat_.DrawBox( g, townX, townY, townX+townW, townY+townH );
			g.SetClip( townX+2, townY+2, townW-4, townH-4 );
			apdat_.DrawResident( g, townX+(townW/2), townY+townH, 1, 3, apdat_.characters_[townData.chara_] );
			g.ClearClip();
		}

		// Labels above unlocked stages are centered on list5_: total width is the label sprite
		// width plus 1 plus the digit count times the digit width. A 12 px label and 5 px digits
		// for level 23 give 23, so the label starts 11 px left of center; challenge stages show
		// stageNo_+1 instead of the level.
		for (int i = 0; i < list1_.Length; ++i) {
			StageData stage = apdat_.stageData_[list1_[i]];
			if( stage.state_ != 0 ){
				if( stage.IsChallenge() ){
					int tw1 = apdat_.resCom_.seb[183].GetBoundingRect(0)[2]+1
						+ main.Util.GetNumFigures( stage.stageNo_+1 )
						*apdat_.resCom_.seb[88].GetBoundingRect(0)[2];
					int tx1 = list5_[i]-tw1/2;
					apdat_.resCom_.DrawSeb( g, tx1, itemY-10+5, 183, 0);
					tx1 += apdat_.resCom_.seb[183].GetBoundingRect(0)[2]+1;
					apdat_.DrawNumImage (g, 88, stage.stageNo_+1, tx1+1, itemY-10+2, 0, 0);
				}else{
					int tw1 = apdat_.resCom_.seb[10].GetBoundingRect(0)[2]+1
						+ main.Util.GetNumFigures( stage.GetLevel() )
						*apdat_.resCom_.seb[88].GetBoundingRect(0)[2];
					int tx1 = list5_[i]-tw1/2;
					apdat_.resCom_.DrawSeb( g, tx1, itemY-10+4, 10, 0);
					tx1 += apdat_.resCom_.seb[10].GetBoundingRect(0)[2]+1;
					apdat_.DrawNumImage (g, 88, stage.GetLevel(), tx1+1, itemY-10, 0, 0);
				}
			}
		}

		StageData stageData = apdat_.stageData_[list1_[page_]];

		int boxY = itemY + itemH + 6;
		int by2 = rect[8];
		apdat_.DrawBox (g, rect [9], boxY, rect [7], by2);
		int y = boxY;
		if( mode_ == 0 ){
			// The detail box scrolls over two pages of one: scrollValue_ 0 shows the summary and 1
			// the explanation and records.
			DrawScroll (g, rect, 2, 1, 0, 131072);
		}
		if( scrollValue_ == 0 ){
			int valueX = 105;
			// 内容
			y += 10;
			if (stageData.new_) {
				apdat_.DrawNew (g, rect [9] - 4, y-8, 0, 0.67f);
			}

			if( type_ != TYPE_CHALLENGE_AREA)
			{
				g.SetColor(255,255,255);
				g.DrawStringBold( stageData.name_,
				                   100, y, Graphics.GetColorOfRGB(0, 128, 0), 2  );
				apdat_.resCom_.DrawSebAnchor(g, rect[7]-10-25, y+4, 10, 0, 4 );
				apdat_.DrawNumImage(g, 88
									, stageData.GetLevel(), rect[7]-10, y, 0, 4);
				y += 20;
			}

			int iconH = 6;
			int mapW = rect[10] - 20;
			// The minimap is 14*6+4 = 88 px high for challenge areas and 5*6+4 = 34 px otherwise.
			int mapH = (type_ == TYPE_CHALLENGE_AREA ? 14 : 5) * iconH + 4;
			int mapX = rect [9] + rect [10]/2 - mapW/2;
			int mapY = y;
			DrawMiniMapFrame(g, mapX, mapY, mapW, mapH );
			// The offscreen minimap is sampled at 100/minimapScale_ of the box size, so a 180 px
			// box with a scale of 200 stretches 90 source pixels.
			g.DrawScaledImage(offscreen_.Image, mapX, mapY, mapW, mapH, 0, 0, mapW*100/minimapScale_, mapH*100/minimapScale_ );
			// In mode 1 the sprite 84 frames form a centered word: the total width at 0.8 scale
			// plus a 5 px gap after the third frame is measured first. Each frame starts two ticks
			// after the previous one, shrinks in by easing, and fades from tick 43+j.
			if( mode_ == 1 ){
				int l = 5;
				int m = apdat_.resGame_.seb[84].GetMaxFrame();
				float ei = 0.8f;
				float s11 = l;
				for (int j=0; j<m; j++){
					s11 = s11 + apdat_.resGame_.seb[84].GetBoundingRect(j)[2]*ei;
				}
				float ix = mapX + mapW/2 - s11/2f;
				for (int j=0; j<m; j++){
					s11 = apdat_.resGame_.seb[84].GetBoundingRect(j)[2]*ei;
					int ss = frame_-4-j*2;
					if( ss < 0 ){
						break;
					}
					dotLineDrawA = Graph.Easing(255, 0, 3, frame_-43-j, 0);
					if( dotLineDrawA > 0 ){
						float sc = Graph.Easing(5f, ei, 5f, (float)ss, 80f);
						g.PushMatrix( Matrix.Scale(sc,sc,0,0) );
						g.SetColor(255, 255, 255, dotLineDrawA);
						apdat_.resGame_.DrawSebAnchor (g, ix+s11/2f, mapY+mapH/2, 84, j, 34);
						g.PopMatrix();

					}
					ix = ix + s11;
					if( j == 2 ){
						ix = ix + l;
					}
				}
			}
			if( mode_ == 0 ){
				apdat_.resCom_.DrawSebAnchor(g, mapX+1, mapY+mapH-1, 111, stageData.stageNo_+1, 64);
			}

			// Challenge areas let the player pick a start point: list3_[page_] indexes
			// clist2_[page_], whose entries hold coordinates at [1] and [2]; the arrow touches
			// appear only when there is more than one start point.
			if( type_ == TYPE_CHALLENGE_AREA ){
				if( mode_ == 0 ){
					y = by2 - 22;
					g.SetColor (60, 100, 200);
					g.DrawString (LT("出発地点"), rect [9] + 10, y);

					int sNum = list3_[page_];
					int[] se = clist2_[page_][sNum];

					int cw2 = 80;
					int cx2 = rect[7] - 20 - cw2;
					string startAt = "("+se[1] + "," + se[2] + ")";
					g.SetColor (30, 30, 30);
					if (clist2_[page_].Length <= 1) {
						g.DrawString ( startAt, cx2 + cw2/2, y, 2 );
					}else{
						DrawSelect(g, startAt, cx2, y, cw2, 2, false, false );

						surface.GameView.AddTouch(g,27,cx2+10-loopCounter_/5%2, y+5, apdat_.resCom_.seb[44], 0, 0, TouchOption.Create(4).Keys(33554432));
						surface.GameView.AddTouch(g,28,cx2+cw2-10+loopCounter_/5%2, y+5, apdat_.resCom_.seb[44], 1, 0, TouchOption.Create(4).Keys(67108864));
					}
				}

			}else{
				y = by2 - 35;
				g.SetColor (60, 100, 200);
				g.DrawString (LT("探索率"), textX, y);
				g.SetColor (30, 30, 30);
				// achieveRatio_ is in hundredths of a percent, so it is divided by 100 for
				// display.
				g.DrawString (stageData.achieveRatio_ / 100 + "%", valueX-5, y, 4);
				g.SetColor (60, 100, 200);
				g.DrawString( LT("最短ｸﾘｱ"), valueX+10, y );

				// A highscoreTurn_ of -1 means no clear has been recorded.
				if (stageData.highscoreTurn_ == -1) {
					g.SetColor (255, 0, 0);
					g.DrawString (LT ("未"), rect [7] - 10, y, 4);
				} else {
					g.SetColor (30, 30, 30);
					g.DrawString ((long)stageData.highscoreTurn_, rect [7] - 10, y, 4);
				}
				y += 16;
				if (type_ == TYPE_STAGE_SELECT) {
					g.SetColor (60, 100, 200);
					g.DrawString (LT("ｽﾀﾐﾅ消費"), textX, y);
					// The stamina cost is style 164 when save ints[25] covers it, 165 otherwise.
					apdat_.DrawNumImage(g, stageData.GetStaminaCost() <= (int)apdat_.save_.ints[25]? 164 : 165
					                    , stageData.GetStaminaCost(), valueX-5, y+1, 0, 4);

					g.SetColor (60, 100, 200);
					g.DrawString( LT("出発費用"), valueX+10, y );
					long cost = stageData.GetDepartCost();
					g.SetColor (30, 30, 30);
					if( apdat_.CheckMoney(cost) == false){
						g.SetColor (255, 0, 0);
					}
					// A departure cost of zero or less shows "--"; the red color test still runs
					// before it.
					g.DrawString( cost <= 0? "--": MyFormBase.YEN(cost), rect[7] - 10, y, 4 );
				} else if (type_ == TYPE_BELL_STAGE) {
					apdat_.resGame_.DrawSeb( g, rect[9]+10+9, y+13, 67 );

					g.SetColor (60, 100, 200);
					g.DrawString( LT("ベル"), rect[9]+10+25, y );
					g.SetColor (30, 30, 30);
					if( stageData.bellUseNum_ == 0 ){
						g.DrawString( "--", valueX-5, y, 4 );
					}else{
						apdat_.DrawNumImage( g, 35, stageData.bellUseNum_, valueX-5, y+1, 0, 4 );
					}

					apdat_.resCom_.DrawSeb(g, valueX+10+8, y+12, 186, 1);
					g.SetColor (60, 100, 200);
					g.DrawString( LT("宝箱"), valueX+10+25, y );
					int[] res = stageData.GetCasketInfo();
					g.SetColor (30, 30, 30);
					g.DrawString( LT("<0>個", res[3]), rect[7] - 10, y, 4 );
				}
			}

		}else{
			int valueX = 105;

			// 解説
			if (type_ == TYPE_CHALLENGE_AREA) {
				// The second scroll page shows the area explanation for challenge areas and the
				// stage explanation otherwise, then counts and rewards.
				TextLayout.Draw(g, area_.explain_, rect[9] + 5, y + 12, rect[10]-10, 28, Graphics.GetColorOfRGB(128, 128, 128), 4, 34);
			} else {
				TextLayout.Draw(g, stageData.explain_, rect[9] + 5, y + 12, rect[10]-10, 28, Graphics.GetColorOfRGB(128, 128, 128), 4, 34);
			}

			cx = rect [9] + 10;
			y = by2 - 35 - 20;

			if (type_ == TYPE_CHALLENGE_AREA) {
				g.SetColor (60, 100, 200);
				g.DrawString (LT("探索率"), textX, y);
				g.SetColor (30, 30, 30);
				g.DrawString (stageData.achieveRatio_ / 100 + "%", valueX-5, y, 4);
			} else {
				apdat_.resGame_.DrawSeb( g, cx+9, y+12, 67 );

				g.SetColor (60, 100, 200);
				g.DrawString( LT("ベル"), rect[9]+10+25, y );
				g.SetColor (30, 30, 30);
				if( stageData.bellUseNum_ == 0 ){
					g.DrawString( "--", valueX-5, y, 4 );
				}else{
					apdat_.DrawNumImage( g, 35, stageData.bellUseNum_, valueX-5, y+1, 0, 4 );
				}
			}
			apdat_.resCom_.DrawSeb(g, valueX+10+8, y+11, 186, 1);
			g.SetColor (60, 100, 200);
			g.DrawString( LT("宝箱"), valueX+10+25, y );
			int[] res = stageData.GetCasketInfo();
			g.SetColor (30, 30, 30);
			g.DrawString( LT("<0>個", res[3]), rect[7] - 10, y, 4 );

			y += 20;
			g.SetColor (60, 100, 200);
			g.DrawString( LT("挑戦回数"), rect [9]+10, y );
			g.SetColor (30, 30, 30);
			// Zero or negative counts show "--".
			g.DrawString( stageData.tryCnt_<=0? "--": string.Empty+stageData.tryCnt_, valueX-5, y, 4 );
			g.SetColor (60, 100, 200);
			g.DrawString( LT("ﾀｲﾑﾘﾐｯﾄ"), valueX+10, y );
			g.SetColor (30, 30, 30);
			g.DrawString( LT("<0> ﾀｰﾝ", stageData.timeLimit_), rect[7] - 10, y, 4 );

			y += 16;
			g.SetColor (60, 100, 200);
			g.DrawString( LT("ｺﾞｰﾙ回数"), rect [9] + 10, y );
			g.SetColor (30, 30, 30);
			g.DrawString( stageData.clearCnt_<=0? "--": string.Empty+stageData.clearCnt_, valueX-5, y, 4 );
			g.SetColor (60, 100, 200);
			g.DrawString( LT("報酬"), valueX+10, y );
			g.SetColor (30, 30, 30);
			g.DrawString( MyFormBase.YEN(stageData.GetPrizeGold()), rect[7] - 10, y, 4 );

		}

		// コマンドウィンドウ
		y = GetBoxFooterY ( rect [8] );

		if ( type_ == TYPE_STAGE_SELECT
				|| type_ == TYPE_CHALLENGE_AREA) {
			if( mode_ == 0 ){
				string msg = LT("次へ進む");
				// The button label changes only for quest type 2.
				if(quest_ != null && quest_.questType_ == 2){
					msg = LT("出発する");
				}
				g.SetColor (60, 100, 200);
				int[] res = DrawCommand(g, msg, 112, y, 2, true, 10, true );

				if(area_.IsChallenge()){
					apdat_.DrawResident( g, rect[9] + 5, y + 15, 2, loopCounter_/11%2, apdat_.characters_[21] );
					apdat_.DrawResident( g, rect[9] + 5 + 20, y + 15, 2, loopCounter_/11%2, apdat_.characters_[20] );
				}else if( apdat_.Check(4L) ){
					apdat_.resGame_.DrawSeb( g, rect[9] + 15, y + 15-1
							, 41, loopCounter_/6%2);
				}else{
					apdat_.DrawResident( g, rect[9] + 5, y + 15, 2, loopCounter_/11%2, apdat_.characters_[5] );
				}

				// 出撃するパイロット
				int xx2 = 0;

				int max2 = 3;
				if (type_ == TYPE_CHALLENGE_AREA) {
					max2 = 2;
				}
				// Pilots are taken from slot max2-1 down to 0 and placed leftward from the right
				// edge; empty slots are skipped and leave no gap, because xx2 counts only the
				// pilots drawn.
				for (int i = max2-1; i >= 0; i--) {

					data.Character chara = apdat_.sortiePilots_ [i];
					if (chara == null) {
						continue;
					}
					cx = rect [7] - 5 - xx2*18;
					apdat_.DrawHuman (g, cx, y + 15, 3, apdat_.GetBodyFrame (3, loopCounter_), chara, 0, 0, -1);

					xx2++;
				}
				surface.GameView.AddTouch(g, 2,res[0],res[1],res[2],res[3] );
			}

		}else{
			// Bell stages show the bell cost, and the command gets a touch region only for stages
			// with state_ 2; other stages show it greyed out.
			apdat_.DrawResident( g, rect [9] + 5, y + 15, 2, loopCounter_/11%2, apdat_.characters_[19] );

			// コスト
			g.SetColor (60, 100, 200);
			g.DrawString( LT("費用"), rect[9]+30, y );
			long charge = stageData.GetBellCost();
			g.SetColor (30, 30, 30);
			if( apdat_.CheckMoney(charge) == false ){
				g.SetColor (255, 0, 0);
			}
			g.DrawString( charge<=0? "--": MyFormBase.YEN(charge), 120, y, 4 );

			g.SetColor(30, 30, 30);
			if( stageData.state_ != 2 ){
				g.SetColor(128, 128, 128);
			}
			int[] res = DrawCommand(g, LT("実行する"), 175, y, 2, true, 5, true );

			if( stageData.state_ == 2 ){
				surface.GameView.AddTouch(g, 2,res[0],res[1],res[2],res[3] );
			}

		}
	}else if( type_ == TYPE_AIRPLANE_LIST
		|| type_ == TYPE_BOARD_AIRPLANELIST
		|| type_ == TYPE_SALEPLANE_LIST
		|| type_ == TYPE_TRUNK_PUSH_LIST
		|| type_ == TYPE_TRUNK_POP_LIST ){

		// 飛行機一覧
		string str = LT("飛行機の一覧");
		if (type_ == TYPE_BOARD_AIRPLANELIST) {
			str = LT ("搭乗機を選びましょう");
		}
		if (type_ == TYPE_TRUNK_PUSH_LIST) {
			str = LT ("預ける飛行機を選びましょう");
		}
		if (type_ == TYPE_TRUNK_POP_LIST) {
			str = LT ("取り出す飛行機を選びましょう");
		}
		int by = 198;
		// page_ indexes tabs_, and the tab value picks which columns the list shows.
		int[] rect = DrawWindow (g, 228, by, str, 8, 24, 21, 4, page_, tabs_.Length);

		// タブ
		int tab = tabs_[page_];

		// The airplane list shows six rows of 21 px.
		DrawScroll(g, rect, list1_.Length, 6, 0 , 131072);

		// ヘッダースペック
		int y = GetBoxHeaderY (rect [6]);
		int x = rect [9] + 40;
		g.SetColor (60, 100, 200);
		int ix;
		if( tab == 0 ){
			g.DrawString( LT("機体名"), x, y );
			for (int i=0;i<data.AirplaneData.COMPATI_SPECKS.Length;i++){
				int n = data.AirplaneData.COMPATI_SPECKS[i];
				int pic = data.AirplaneData.SPECKICONS[n];
				// The compatibility icons are 18 px apart and end 43 px left of the right edge;
				// the row loop uses the same formula so icons line up.
				ix = rect[7] - 42 - (data.AirplaneData.COMPATI_SPECKS.Length-i-1)*18-1;
				apdat_.resCom_.DrawSebAnchor( g, ix, y-1, 86, pic, 4 );
			}
			g.DrawString ( LT("耐久度"), rect [7] - 10 + 12, y, 4);
		}else if( tab == 6 ){
			g.DrawString( LT("機体名"), x, y );
			g.DrawString ( LT("買取額"), rect [7] - 10, y, 4);
		}else if( tab == 1 ){
			int ss = 28;
			for (int i = 0; i < data.AirplaneData.MAINSPECKS.Length; i++) {
				// This computes the same right-to-left 28 px columns as the shop header while
				// looping forward; here the even columns get the band.
				ix = rect [7] - 6 - (data.AirplaneData.MAINSPECKS.Length - 1 - i) * ss;
				int j = data.AirplaneData.MAINSPECKS [i];
				int pic = data.AirplaneData.SPECKICONS [j];
				if( j == 0 || j == 1 ){
					apdat_.resCom_.DrawSebAnchor (g, ix - ss/2, y-1, 86, pic, 2);
				}else{
					g.SetColor (60, 100, 200);
					g.DrawString (data.AirplaneData.SPECKNAMES [j],ix - ss/2, y, 2);
				}
				if( i%2 == 0 ){
					g.SetColor( 209, 247, 255 );
					g.FillRect( ix-ss, rect[6]+4, ss, rect[11]-9 );
				}
			}
		}else if( tab == 2 ){
			g.SetColor (60, 100, 200);
			int ss = 24;
			for( int i=0; i<data.AirplaneData.DEFSPECKSHOWS.Length; i++ ){
				int j = data.AirplaneData.DEFSPECKSHOWS[i];
				ix = rect[7] - 6 - (data.AirplaneData.DEFSPECKSHOWS.Length-1-i)*ss;

				int pic = data.AirplaneData.SPECKICONS[j];
				if( pic != -1 )
				{
					apdat_.resCom_.DrawSebAnchor( g, ix-ss/2, y-1, 86, pic, 2 );
				}
				if( i%2 == 0 ){
					g.SetColor( 209, 247, 255 );
					g.FillRect( ix-ss, rect[6]+4, ss, rect[11]-9 );
				}
			}
		} else if (tab == 3) {
			g.SetColor (60, 100, 200);
			g.DrawString( LT("装備中の兵器ﾊﾟｰﾂ"), x + ((rect [7] - 10 - x) / 2), y, 2 );
		}else if( tab == 4 ){
			g.SetColor (60, 100, 200);
			g.DrawString( LT("装備中のｶｽﾀﾑﾊﾟｰﾂ"), x, y );
			g.DrawString( LT("積載量"), rect[7] - 10, y, 4 );
		}else if( tab == 5 ){
			g.SetColor (60, 100, 200);
			g.DrawString( LT("発生している機体特性"), x + ((rect[7] - 10 - x) / 2), y, 2 );
		}

		y = rect [6] + 9;
		if( list1_.Length == 0 ){
			string str2 = LT("買い取れる物がありません");
			int yyy = rect [6] + rect [11] / 2 - 6 - 8;
			int ddd = g.GetFont (null).StringWidth (str2) + 20;
			apdat_.DrawResident (g, 120 - ddd / 2+8, yyy+12, 1, 1, apdat_.characters_[12]);
			g.SetColor (60, 100, 200);
			g.DrawString (str2, 120 - ddd / 2 + 20, yyy);
		}else{
			for (int i = scrollValue_; i < scrollValue_+6; i++) {
				if (i >= list1_.Length) {
					break;
				}
				Airplane plane = null;
				// A list entry of -1 gives a null plane, drawn as the row that releases the
				// boarded plane.
				int idx = list1_ [i];
				if (idx != -1) {
					plane = GetPlane (idx);
				}
				g.SetClip (rect [9], y + 5 - 10, 38, 20);
				int w = 24;
				int h = 18;

				// In trunk lists selected rows get a green back, orange when the row index appears
				// in ary3_.
				if( type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST ){
					if( selectList_[i] ){
						bool eq = false;
						for (int j=0;j<ary3_.Size();j++){
							if( i == (int)ary3_.ElementAt(j) ){
								eq = true;
							}
						}
						g.SetColor (60, 255, 200);
						if( eq ){
							g.SetColor (255, 150, 60);
						}
						g.FillRect (rect[9] + 7-2, y-3-2, w+4, h+4);
					}
				}
				if( type_ == TYPE_AIRPLANE_LIST || type_ == TYPE_BOARD_AIRPLANELIST || type_ == TYPE_SALEPLANE_LIST ){
					// Plane indices of 200 or more get an extra marker in the non-trunk lists.
					if( idx >= 200 ){
						g.PushMatrix( Matrix.Scale(0.5f,0.5f,0,0) );
						apdat_.resGame_.DrawSeb( g, rect[9]+1, y-4, 102 );
						g.PopMatrix();
					}
				}
				if(plane != null){
					// A plane with state_ 1 shows the crash label in a red frame instead of its
					// icon.
					if (plane.state_ == 1) {
						int cx2 = rect [9] + 7+w/2+2;
						g.SetColor (255, 0, 0);
						apdat_.DrawArcRect (g, cx2 - 15, y - 2, 29, 15, 1);

						g.SetColor(255, 0, 0);
						g.DrawString (LT ("墜落"), cx2, y, 2);
					} else {
						apdat_.DrawIcon (g, rect [9] + 7, y-3, plane, true, true, true, w, h);
					}
				}
				g.ClearClip ();
				data.Character chara = null;
				// In the boarding list the pilot comes from qlist1_ pairs of [character, plane
				// index] whose plane matches this row; if several match, the last one wins.
				if (type_ == TYPE_BOARD_AIRPLANELIST) {
					for (int j = 0; j < qlist1_.Length; j++) {
						if (qlist1_ [j] [0] != -1 && qlist1_ [j] [1] != -1 && plane == apdat_.airplanes_.ElementAt (qlist1_ [j] [1])) {
							chara = apdat_.characters_[qlist1_ [j] [0]];
						}
					}
				} else {
					chara = plane.GetLastPilot ();
				}
				if (chara != null) {
					apdat_.DrawHuman (g, rect [9], y + 9, 24, 0, chara, 0, 0, -1);
				}

				if( tab != 3 && tab != 4 && tab != 5 )
				{
					int endRange = rect[7]-10;
					if(select_ == i){
						g.SetColor (main.AppData.COLOR_SELECT_BG);
						g.FillRect(x-1, y-1, endRange-x+2, 14);
					}
				}
				// The touch area covers the row with a wide left margin, so tapping the icon
				// column also selects it.
				surface.GameView.AddTouch(g, 13
				                          ,x-1
				                          ,y-1
				                          ,rect[7]-10-x+2
				                          ,14, 131072
				                          |i, TouchOption.Create().Margin(80,-10,4,4) );
				// The boarding list outlines the plane currently assigned to airplane_.
				if( type_ == TYPE_BOARD_AIRPLANELIST && plane != null && airplane_ == plane ){
					int endX = rect[7]-10;
					g.SetColor( main.AppData.COLOR_SELECT_BG );
					g.DrawRect2( x-3, y-3, endX-x+6, 18 );
				}

				int color = select_ == i ?  main.AppData.COLOR_SELECT_TEXT: main.AppData.COLOR_FONT_BLACK;
				g.SetColor(color);
				if( plane == null ){
					g.DrawString( LT("[搭乗機の解除]"), x, y );
				}else{
					if (tab == 0) {
						g.DrawText (plane.GetName (), x, y, 95, 0);
						for (int j=0;j<data.AirplaneData.COMPATI_SPECKS.Length;j++){
							int n = data.AirplaneData.COMPATI_SPECKS[j];
							ix = rect[7] - 42 - (data.AirplaneData.COMPATI_SPECKS.Length-j-1)*18-1;
							apdat_.resCom_.DrawSebAnchor( g, ix, y-1, 103, data.AirplaneData.GetCompatiFromValue(plane.GetSpeck(n)), 4 );
						}
						apdat_.DrawDurabilityGauge(g, rect[7]-10-25, y, 25, plane, true );
					} else if( tab == 6 ){
						g.DrawText (plane.GetName (), x, y, 95, 0);
						g.DrawString( MyFormBase.YEN(plane.GetPurchasePrice()), rect[7]-10, y, 4 );
					}else if( tab == 1 ){
						int ss = 28;
						for (int j = 0; j < data.AirplaneData.MAINSPECKS.Length; j++) {
							ix = rect [7] - 6 - (data.AirplaneData.MAINSPECKS.Length - 1 - j) * ss;
							int k = data.AirplaneData.MAINSPECKS [j];
							g.SetColor (color);
							g.DrawString ((long)plane.GetSpeck(k), ix - ss/2, y, 2);
						}
					}else if (tab == 2) {
						for (int j=0;j<data.AirplaneData.DEFSPECKSHOWS.Length;j++){
							int k = data.AirplaneData.DEFSPECKSHOWS[j];
							ix = rect[7] - 6 - (data.AirplaneData.DEFSPECKSHOWS.Length-1-j)*24;

							// Tab 2 shows how far each spec is from 100 as a plain number, red
							// below and green above, so 85 shows a red 15.
							int d = plane.GetSpeck(k) - 100;
							g.SetColor (color);
							if( d < 0 ){
								g.SetColor (255, 0, 0);
							}else if( d > 0 ){
								g.SetColor (0, 220, 0);
							}
							g.DrawString( (long)JMath.Abs(d), ix-10, y, 2 );
						}
					} else if (tab == 3) {
						// 装備中の兵器パーツ
						for (int j=0;j<3;j++){
							// Three 52 px weapon slots with 4 px gaps end 10 px before the right
							// edge; slot 0 starts at rect[7]-10-2*56-52.
							int w1 = 52;
							ix = rect[7] - 10 - (2-j)*(w1+4)-w1;

							Parts parts = plane.parts_ [1] [j];

							int x3 = ix;
							int y3 = y - 2;
							if (parts != null) {
								g.SetColor (221, 212, 148);
							} else {
								g.SetColor(224, 222, 219);
							}
							g.DrawRect2( x3+1, y3, w1-1, 16 );

							if( parts != null){
								g.SetColor( 173,159,91);
							}else{
								g.SetColor( 176,169,162);
							}
							g.FillRect( x3+1, y3, w1-1, 1 );

							apdat_.DrawIconMagazine( g, x3, y3, parts, true, true, true, null );
							if (parts != null) {
								apdat_.DrawNumImage( g, 89, parts.GetSpeck (12), ix + w1 - 3, y + 1, 0, 4 );
							}
						}
					} else if( tab == 4 ){
						// 装備中のカスタムパーツ
						int customMax = plane.GetSpeck(10);
						int w1 = 16;
						int w2 = w1-1;
						for (int j=0;j<customMax;j++)
						{
							int px = x+j*w2;
							apdat_.DrawIcon (g, px, y-2, plane.parts_[0][j], true, true, true, true, (Airplane)null);
						}
						ix=x+6*w2+4;
						apdat_.DrawPayloadGauge(g, ix, y-1, rect[7]-10-ix, plane.GetWeightParts(), plane.GetWeightArms(), plane.GetSpeck (8),
						                        true, 1);
					} else if( tab == 5 ){
						// 機体特性
						this.DrawSpecialEffect(g, rect[7] - 10 - 31 - 132, y-1, plane, 5, 2);
					}

					// 作業中
					if( plane.IsWorking() ){
						HangarFloor workshop = plane.GetWorkshop();
						// Planes being worked on show the progress ratio of the workshop task over
						// the icon.
						apdat_.DrawNumImage( g, 29, string.Empty, workshop.laboTask_.GetProgressRatio(),":", rect[9] + 6, y + 6, 0f, 0 );
					}

					if( type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST ){
						if( selectList_[i] ){
							apdat_.resCom_.DrawSeb( g, rect[7] - 8, y-1, 90 );
						}
					}
				}
				// 矢印
				if( apdat_.IsTopForm(this) && select_ == i && list1_.Length > 0 && list1_[select_] > -10 ){
					apdat_.resCom_.seb[2].Draw( g, rect[9]-2, y+6, apdat_.resCom_.img, -1 );
				}

				y += 21;
			}
		}
		y = GetBoxFooterY( rect[8] );
		Airplane selected = null;
		if( list1_.Length > 0 && select_ < list1_.Length
			&& list1_[select_] != -1 ){
			selected = GetPlane(list1_[select_]);
		}
		if( type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_POP_LIST ){

			g.SetColor (60, 100, 200);

			apdat_.DrawResident( g, rect[9] + 8, y + 16, 1, 1, chara_ );
			int dx = rect[9] + 20;
			int dr = rect[7];
			apdat_.DrawSideFukidashi( g, dx, y-3, dr-dx );

			// The footer projects counts after the move: each selected plane adds one to the trunk
			// and removes one from the owned list on push, and the reverse on pop. With trunk 8,
			// owned 20 and three pushes this gives 11 and 17; a trunk maximum of 10 then shows 0
			// remaining in red.
			int trunkMax = apdat_.trunkAirplanes_.Size(), ownMax = apdat_.airplanes_.Size();
			int addNum = 1;
			if( type_ == TYPE_TRUNK_POP_LIST ){
				addNum = -1;
			}
			for (int j=0;j<selectList_.Length;j++){
				if( selectList_[j] == false ){
					continue;
				}
				trunkMax += addNum;
				ownMax -= addNum;
			}

			string str2 = string.Empty;
			if( type_ == TYPE_TRUNK_PUSH_LIST ){
				str2 = LT("預ける機体をタッチ。");
			}else if( type_ == TYPE_TRUNK_POP_LIST ){
				str2 = LT("取り出す機体をタッチ。");
			}
			g.SetColor (30, 30, 30);
			g.DrawString( str2, dx+8, y );
			g.SetColor (30, 30, 30);
			string ss2 = "<co=60,100,200>";
			// The label's <0> slot gets a color tag and <1> the remaining count, clamped at zero
			// and formatted to two places.
			string str3 = LT("あと<0><1></co>機");
			if( type_ == TYPE_TRUNK_PUSH_LIST ){
				if( trunkMax > apdat_.GetTrunkMax() ){
					ss2 = "<co=255,0,0>";
				}

				str3 = str3.Replace("<0>", ss2);
				str3 = str3.Replace("<1>", Format( main.AppData.ClampMin(apdat_.GetTrunkMax()-trunkMax,0), 2 ) );

				g.DrawString( str3, dr-8, y, 4);
			}else if( type_ == TYPE_TRUNK_POP_LIST ){
				if( ownMax > apdat_.GetAirplaneMax() ){
					ss2 = "<co=255,0,0>";
				}

				str3 = str3.Replace("<0>", ss2);
				str3 = str3.Replace("<1>", Format( main.AppData.ClampMin(apdat_.GetAirplaneMax()-ownMax,0), 2 ) );
				g.DrawString( str3, dr-8, y, 4);
			}

		}else if( selected != null && selected.state_ == 1 ){

			g.SetColor (60, 100, 200);
			if( MyFormBase.Jp() ){
				g.DrawString( LT("あと"), rect[9]+10, y );
			}
			string str2 = selected.GetSalvageTimeLimitDate();
			g.SetColor (30, 30, 30);
			g.DrawString( str2, rect[9]+60, y, 4 );

			g.SetColor (60, 100, 200);
			g.DrawString( LT("回収費用"), 110, y );
			long cost = selected.GetSalvageCost();
			g.SetColor (30, 30, 30);
			if( apdat_.CheckMoney(cost) == false ){
				g.SetColor (255, 0, 0);
			}
			g.DrawString( MyFormBase.YEN(selected.GetSalvageCost()), rect[7] - 10, y, 4 );
		}else if( tab == 0 || tab == 6 ){
			g.SetColor (60, 100, 200);
			g.DrawString( LT("搭載兵器"), rect [9], y );
			// Three 50 px weapon slots end at rect[7] with 3 px gaps, shaded when a weapon is
			// mounted.
			for( int i=0;i<3;i++ ){
				int w1 = 50;
				ix = rect[7] - (2-i)*(w1+3)-w1;

				Parts parts = null;
				if( selected != null ){
					parts = selected.parts_[1][i];
				}
				int x3 = ix;
				int y3 = y - 2;

				if( parts != null){
					g.SetRenderMode(1,200,55);
					g.SetColor( 242, 235, 174 );
					g.FillRect( ix, y-2, w1, 16 );
					g.SetRenderMode();
				}

				if( parts != null){
					g.SetColor(221, 212, 148);
				}else{
					g.SetColor(224, 222, 219);
				}
				g.DrawRect2( x3+1, y3, w1-1, 16 );

				if( parts != null){
					g.SetColor( 173,159,91);
				}else{
					g.SetColor( 176,169,162);
				}
				g.FillRect( x3+1, y3, w1-1, 1 );

				apdat_.DrawIconMagazine( g, x3, y3, parts, true, true, true, null );

				if( parts != null ){
					apdat_.DrawNumImage( g, 89, parts.GetSpeck (12), ix + w1-3, y + 1, 0, 4 );
				}
			}
		}else{
			if( selected != null ){
				apdat_.resCom_.DrawSeb( g, rect[9]+10, y-1, 117, selected.GetPlaneType() );
				g.SetColor (60, 100, 200);
				g.DrawText( selected.GetName(), rect[9]+10+20, y, 95, 0);
			}
			if( tab == 3 ){
				if( selected != null ){
					apdat_.DrawPayload( g, string.Empty, rect[7] - 80, y, rect[7], selected.GetWeightParts (), selected.GetWeightArms (), selected.GetSpeck (8),
					                   null, null, true, 1, false );
				}
			} else {
				for (int i=0;i<3;i++){
					int w1 = 22;
					ix = rect[7] - (2-i)*(w1+1)-w1;

					Parts parts = null;
					if( selected != null ){
						parts = selected.parts_[1][i];
					}

					int x3 = ix;
					int y3 = y - 2;
					apdat_.DrawIconMagazine (g, x3, y3, parts, true, true, true, null);
				}
			}

		}

	}else if( type_ == TYPE_QUEST_LIST ){

		// 依頼の一覧
		int[] rect = DrawWindow(g, 218, 223, LT("依頼の一覧"), 8, 24, 21, 4);
		int x = rect[9] + 10;
		int y = GetBoxHeaderY( rect[6] );
		Vector list = aryList_[page_];
		int tabW = 52;
		int tabStep = tabW - 1;

		// タブ
		for (int i = 0; i < aryList_.Length; i++) {
			int tx = rect[9] + i*tabStep;
			int ty = y - 2;
			int tw = tabW;
			int th = 19;
			string label = string.Empty;
			if (i == 0) {
				label = LT("受注");
			} else if (i == 1) {
				label = LT("未解決");
			} else if (i == 2) {
				label = LT("ｸﾘｱ済");
			}
			g.SetColor(141, 142, 77);
			g.FillRect(tx, ty, tw, th);
			if (i == page_) {
				main.AppData.FillGradientRect(g, tx+1, ty+1, tw-2, th-2, 251, 213, 104, 248, 246, 223, 0);
			} else {
				g.SetColor(33, 38, 37);
				g.FillRect(tx+1, ty+1, tw-2, th-2);
				g.SetColor(73, 69, 61);
				g.FillRect(tx+2, ty+2, tw-3, th-3);
				g.SetColor(48, 54, 54);
				g.FillRect(tx+3, ty+3, tw-5, th-4);
			}
			if (i == page_) {
				g.SetColor(0, 0, 0);
			} else {
				g.SetColor(150, 150, 150);
			}
			g.DrawString(label, tx + tw/2, ty + th/2 + 1, 34);
			// Tab touches are not added while touch 13 or 15 is active.
			if (!view_.CheckTouch(13) && !view_.CheckTouch(15)) {
				surface.GameView.AddTouch(g, 32, tx, ty, tw, th, 917504 | i, TouchOption.Create(4));
			}
		}
		int tabX = rect[9] + page_*tabStep;
		if (apdat_.IsTopForm(this)) {
			// The tab arrows move inward and outward by up to 3 px as draw_%20/5 cycles.
			apdat_.resCom_.seb[44].DrawFrame(g, tabX + 4 - draw_%20/5 + 3, y + 7, apdat_.resCom_.img, 0, -1);
			apdat_.resCom_.seb[44].DrawFrame(g, tabX + tabW - 4 + draw_%20/5 - 3, y + 7, apdat_.resCom_.img, 1, -1);
		}
		g.SetColor(60, 100, 200);
		g.DrawString(LT("全 <0>件", Format(aryList_[page_].Size(), 2)), rect[7], y + 3, 4);

		int cursorX = int.MaxValue;
		int cursorY = int.MaxValue;
		int rowH = 28;
		int rowD = rowH + 10;
		// Pages 0 and 1 hold Quest objects in four 38 px rows; page 2 holds QuestData in eight 19
		// px rows.
		if (page_ < 2) {
			DrawScroll(g, rect, list.Size(), 4, 0, 131072);
			y = rect[6] + 10;
			for (int i = scrollValue_; i < scrollValue_ + 4; i++) {
				if (i >= list.Size()) {
					break;
				}
				int bx = x - 4;
				int by = y - 4;
				int bw = rect[7] - 10 + 4 - bx;
				int bh = y + rowH + 4 - by;
				g.SetColor(128, 128, 128);
				g.DrawRect2(bx, by, bw, bh);
				g.SetColor(64, 64, 64);
				g.DrawRect2(bx+1, by+1, bw-1, bh-1);

				Quest quest = (Quest)list.ElementAt(i);
				QuestData questData = quest.data_;
				g.SetColor(250, 250, 240);
				g.FillRect(bx+1, by+1, bw-2, bh-2);
				quest.read_ = true;
				g.SetColor(255, 200, 100);
				g.FillRect(bx+1, by+1, 20, bh-2);

				// 依頼人
				int client = quest.client_;
				// The quest's own client is used unless it is -1, then the data's client; only ids
				// below 1000 are drawn.
				if (questData != null && client == -1) {
					client = questData.client_;
				}
				if (client != -1 && client < 1000) {
					apdat_.DrawResident(g, x + 6, y + rowH + 2, 2, 2, apdat_.characters_[client]);
				}

				int nameX = x + 22;
				int color = select_ == i ? main.AppData.COLOR_SELECT_TEXT : main.AppData.COLOR_FONT_BLACK;
				if (select_ == i) {
					g.SetColor(main.AppData.COLOR_SELECT_BG);
					int selX = nameX + 18;
					g.FillRect(selX-1, y-1, rect[7]-10-selX+2, 14);
					cursorX = rect[7] - 10 + 6;
					cursorY = y + 5;
				}
				surface.GameView.AddTouch(g, 13, bx-1, by-1, bw+2, bh+2, 131072 | i);

				if (questData == null) {
					g.SetColor(color);
					g.DrawString(LT("その他"), nameX, y);
					g.DrawString(LT("<0>件", (int)apdat_.save_.ints[56]), rect[7]-10, y, 4);
				}

				int ly = y;
				apdat_.resCom_.DrawSeb(g, nameX, ly-1, 9, quest.GetIcon());
				g.SetColor(color);
				if (questData.Check(8)) {
					apdat_.resCom_.DrawSeb(g, nameX+18+3, ly+13, 140);
					g.DrawString(quest.GetName(), nameX+18+8, ly);
				} else {
					g.DrawString(quest.GetName(), nameX+18, ly);
				}
				ly += 16;
				int lx = nameX + 18;
				if (mode_ == 0) {
					if (quest.questType_ == 1 || quest.questType_ == 2) {
						lx = nameX;
						// ランクポイント
						g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
						int gx = lx;
						int gy = ly + 2;
						g.BeginLocalCoordination(ref gx, ref gy);
						apdat_.resGame_.DrawSeb(g, gx, gy, 104, 0);
						int point = quest.GetAcquireRankPoint();
						if (point > 0) {
							if (apdat_.GetNextRankPoint() > 0) {
								int after = (int)apdat_.save_.ints[40] + point;
								int gaugeW = apdat_.resGame_.seb[11].GetBoundingRect()[2];
								int nowW = main.AppData.ClampMax((int)apdat_.save_.ints[40] * gaugeW / (apdat_.GetNextRankPoint() - 1), gaugeW);
								int afterW = main.AppData.ClampMax(after * gaugeW / (apdat_.GetNextRankPoint() - 1), gaugeW);
								if (nowW == afterW) {
									afterW++;
								}
								if (afterW > 0) {
									int[] sp = apdat_.resGame_.seb[11].GetSprite(1, 0);
									g.DrawImage(apdat_.resGame_.img[sp[1]], gx + 8 + sp[6], gy + 14 + sp[7], sp[2], sp[3], afterW, sp[5]);
								}
								if (nowW > 0) {
									int[] sp = apdat_.resGame_.seb[11].GetSprite(0, 0);
									g.DrawImage(apdat_.resGame_.img[sp[1]], gx + 8 + sp[6], gy + 14 + sp[7], sp[2], sp[3], nowW, sp[5]);
								}
								// When the reward reaches the next rank the gauge is washed over
								// and a marker is added.
								if (after >= apdat_.GetNextRankPoint()) {
									g.SetColor(255, 255, 255, 128);
									g.FillRect(gx + 8 - 1, gy + 14 - 1, 36, 5);
									apdat_.resCom_.DrawSeb(g, gx + 25, gy, 208);
								}
							} else {
								// With no next rank the gauge is drawn full.
								apdat_.DrawSeb(g, gx + 8, gy + 14, apdat_.resGame_.seb[11], apdat_.resGame_.img, 0, 1000, 1000);
							}
						}
						g.EndLocalCoordination();
						g.PopMatrix();
						lx += 30;
						apdat_.resCom_.DrawSeb(g, lx, ly + 4, 10, 0);
						apdat_.DrawNumImage(g, 88, quest.level_, lx + 16, ly, 0, 0);
						int stamina = quest.GetStaminaCost();
						apdat_.DrawStamina(g, lx + 38, ly + 4, 0);
						// Two-digit stamina values move 2 px left to stay clear of the icon.
						apdat_.DrawNumImage(g, stamina <= (int)apdat_.save_.ints[25] ? 164 : 165, stamina, lx + 38 + 24 - (stamina >= 10 ? 2 : 0), ly + 1, 0, 0);
					} else if (quest.questType_ == 4) {
						data.Character chara = apdat_.characters_[quest.GetChara()];
						if (chara.talk_ != -1) {
							apdat_.DrawResident(g, lx + 7, ly + 12, 1, 2, chara);
						} else {
							apdat_.DrawHuman(g, lx + 7, ly + 12, 1, 2, chara, 0, 0, -1);
						}
						lx += 20;
						AreaData field = quest.GetField();
						DrawFieldIcon(g, lx, ly - 3, field);
						g.SetColor(30, 30, 30);
						g.DrawString(field.name_, lx + 20, ly);
					} else if (quest.questType_ == 0) {
						ItemData itemData = apdat_.itemData_[quest.questData_[0]];
						apdat_.resCom_.DrawSeb(g, lx, ly - 1, 9, itemData.icon_);
						g.SetColor(30, 30, 30);
						// Delivery quests show stock against the required amount: blue when enough
						// is held, red when not.
						if (quest.state_ == 1) {
							if (quest.questData_[1] > itemData.GetStock()) {
								g.SetColor(255, 0, 0);
							} else {
								g.SetColor(0, 0, 255);
							}
						} else if (quest.questData_[1] <= itemData.GetStock()) {
							g.SetColor(0, 0, 255);
						} else {
							g.SetColor(255, 0, 0);
						}
						g.DrawString(itemData.GetNumText(itemData.GetStock()) + "/" + quest.questData_[1], lx + 62, ly, 4);
					} else if (quest.questType_ == 3) {
						if (quest.state_ == 2) {
							g.SetColor(96, 96, 128);
							if (MyFormBase.Jp()) {
								g.DrawString(LT("あと"), rect[7] - 90, ly, 4);
							}
							// Invested quests show the time left, clamped at zero.
							long remain = main.AppData.ClampMin(quest.GetInvestTimeLength() - (main.AppData.GetTimeMillis() - quest.investStartTime_), 0L);
							g.DrawString(main.AppData.GetTimeText(remain), rect[7] - 10, ly, 4);
						} else {
							apdat_.resCom_.DrawSeb(g, lx, ly - 1, 100);
							g.SetColor(30, 30, 30);
							if (!apdat_.CheckMoney(quest.questData_[0])) {
								g.SetColor(255, 0, 0);
							} else {
								g.SetColor(0, 0, 255);
							}
							g.DrawText(MyFormBase.YEN(quest.questData_[0]), lx + 16, ly, 46, 4);
						}
					}
					// Posted quests with a time limit show the time left; accepted quests that can
					// be cleared show a mark instead.
					if (quest.state_ == 0 && quest.GetPostedRemainingTime() != -1L) {
						g.PushFont(10);
						long remain = quest.GetPostedRemainingTime();
						g.SetColor(96, 96, 128);
						if (MyFormBase.Jp()) {
							g.DrawString(LT("あと"), rect[7] - 40, ly + 2, 4);
						}
						g.DrawString(main.AppData.GetTimeTextUnit(remain), rect[7] - 10, ly + 2, 4);
						g.PopFont();
					} else if (quest.state_ == 1 && quest.CheckClear()) {
						apdat_.resGame_.DrawSebAnchor(g, rect[7] - 10, ly - 1, 37, 0, 4);
					}
				} else {
					// Outside mode 0 the second line lists the rewards.
					g.SetColor(60, 100, 200);
					g.DrawString(LT("報酬"), nameX, ly);
					int px = nameX + 24;
					DrawQuestPrize(g, px + 10, ly, rect[7] - 10 - (px + 10), quest, 1);
				}
				if (quest.new_) {
					apdat_.DrawNew(g, x - 6, y - 5, 0, 0.67f);
				}
				y += rowD;
			}
		} else {
			int rows = 8;
			DrawScroll(g, rect, list.Size(), rows, 0, 131072);
			y = rect[6] + 9;
			for (int i = scrollValue_; i < scrollValue_ + rows; i++) {
				if (i >= list.Size()) {
					break;
				}
				QuestData questData = (QuestData)list.ElementAt(i);
				int client = -1;
				if (questData != null) {
					// Page 2 shows the client who completed the quest, clipped to the row height.
					client = questData.completeClient_;
				}
				int bx = x - 4;
				int by = y - 3;
				int bw = rect[7] - 10 + 4 - bx;
				int bh = 18;
				g.SetColor(128, 128, 128);
				g.DrawRect2(bx, by, bw, bh);
				g.SetColor(64, 64, 64);
				g.DrawRect2(bx+1, by+1, bw-1, bh-1);
				g.SetColor(250, 250, 240);
				g.FillRect(bx+1, by+1, bw-2, bh-2);
				g.SetColor(255, 200, 100);
				g.FillRect(bx+1, by+1, 20, bh-2);
				surface.GameView.AddTouch(g, 13, bx-1, by-1, bw+2, bh+2, 131072 | i);
				if (client != -1) {
					g.ClipRect(0, by + 1, 240, bh - 2, true);
					apdat_.DrawResident(g, x + 6, by + bh - 1, 1, 3, apdat_.characters_[client]);
					g.PopClip();
				}
				int nameX = x + 22;
				if (questData != null) {
					apdat_.resCom_.DrawSeb(g, nameX, y - 1, 9, questData.GetIcon());
				}
				int color = select_ == i ? main.AppData.COLOR_SELECT_TEXT : main.AppData.COLOR_FONT_BLACK;
				if (select_ == i) {
					g.SetColor(main.AppData.COLOR_SELECT_BG);
					int selX = nameX + 18;
					if (questData == null) {
						selX = nameX;
					}
					g.FillRect(selX-1, y-1, rect[7]-10-selX+2, 14);
					cursorX = rect[7] - 10 + 6;
					cursorY = y + 5;
				}
				if (questData == null) {
					g.SetColor(color);
					g.DrawString(LT("その他"), nameX + 18, y);
					g.DrawString(LT("<0>件", (int)apdat_.save_.ints[56]), rect[7]-10, y, 4);
				} else {
					g.SetColor(color);
					if (questData.Check(8)) {
						apdat_.resCom_.DrawSeb(g, nameX+18+3, y+13, 140);
						g.DrawString(questData.GetName(), nameX+18+8, y);
					} else {
						g.DrawString(questData.GetName(), nameX+18, y);
					}
				}
				y += 19;
			}
		}
		if (apdat_.IsTopForm(this) && cursorX != int.MaxValue) {
			apdat_.resCom_.seb[1].Draw(g, cursorX, cursorY, apdat_.resCom_.img, -1);
		}

		// フッター
		y = GetBoxFooterY(rect[8]);
		g.SetColor(60, 100, 200);
		if (page_ == 0) {
			// Page 0's footer counts quests with state_ 0 that pass CheckClear and picks a message
			// from that count and the list size.
			int clearCount = 0;
			for (int i = 0; i < list.Size(); i++) {
				Quest quest = (Quest)list.ElementAt(i);
				if (quest.state_ == 0 && quest.CheckClear()) {
					clearCount++;
				}
			}
			if (list.Size() == 0) {
				g.DrawString(LT("受注した依頼はありません"), 120, y, 2);
			} else if (clearCount > 0) {
				g.DrawString(LT("", clearCount), 120, y, 2);
			} else {
				g.DrawString(LT("<0>件の依頼を受注しています", list.Size()), 120, y, 2);
			}
		} else if (page_ == 1) {
			g.DrawString(LT("引き受ける依頼を選びましょう"), 120, y, 2);
		} else if (page_ == 2) {
			if (select_ < list.Size()) {
				QuestData questData = (QuestData)list.ElementAt(select_);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("達成日"), rect[9], y);
				if (questData != null) {
					g.SetColor(30, 30, 30);
					// GetCalendar's slots 0-2 form the date and 4-6 the time, with minutes and
					// seconds padded with '0'.
					int[] cal = apdat_.GetCalendar(questData.completeDate_, false);
					g.DrawString(cal[0] + "/" + Format(cal[1], 2) + "/" + Format(cal[2], 2) + " " + Format(cal[4], 2) + ":" + Format(cal[5], 2, '0') + ":" + Format(cal[6], 2, '0'), rect[7], y, 4);
				}
			} else {
				g.DrawString(LT("達成済みの依頼です"), 120, y, 2);
			}
		}

	}else if( type_ == TYPE_QUEST_INFO ){

		// 依頼の詳細
		string title = string.Empty;
		// arg1_ picks the title for the list the quest came from.
		if (arg1_ == 0) {
			title = LT("受注した依頼");
		} else if (arg1_ == 1) {
			title = LT("未解決の依頼");
		} else if (arg1_ == 2) {
			title = LT("クリア済み依頼");
		}
		int[] rect = DrawWindow(g, 218, 186, title, 8, 24, 21, 4, page_, ary1_.Size());
		int x = rect[9] + 10;
		int y = GetBoxHeaderY(rect[6]);
		Quest quest = (Quest)ary1_.ElementAt(page_);
		quest.read_ = true;
		apdat_.resCom_.DrawSeb(g, rect[9], y - 1, 9, quest.GetIcon());
		g.SetColor(60, 100, 0);
		g.DrawString(data.QuestData.QUESTTYPENAMES[quest.questType_], rect[9] + 18, y);
		// The name is centered on x 146 using the width in the entry font; quests with flag 8 get
		// 10 px more for the marker.
		int nameW = fontBackup.StringWidth(quest.GetName());
		if (quest.data_.Check(8)) {
			nameW += 10;
		}
		int nameX = 146 - nameW/2;
		if (quest.data_.Check(8)) {
			apdat_.resCom_.DrawSeb(g, nameX + 3, y + 12, 140);
			nameX += 10;
		}
		g.SetColor(60, 100, 200);
		g.DrawString(quest.GetName(), nameX, y);

		// 依頼文
		y = rect[6] + 6;
		int lineGap = 4;
		int lines = 4;
		int pad = 6;
		int bx = rect[9] + 6;
		int by = y;
		int bw = rect[10] - 12;
		// The text box fits four lines: 16*3+12 for the lines plus 6 px padding top and bottom
		// gives 72.
		int bh = (12 + lineGap) * (lines - 1) + 12 + pad * 2;
		g.SetColor(128, 128, 128);
		g.FillRect(bx, by, bw, bh);
		g.SetColor(30, 30, 30);
		g.FillRect(bx + 1, by + 1, bw - 1, bh - 1);
		g.SetColor(250, 245, 240);
		g.FillRect(bx + 1, by + 1, bw - 2, bh - 2);
		TextLayout.Draw(g, quest.GetExplain(), bx + pad, by - 1, bw - pad*2 + 1, bh - pad*2, Graphics.GetColorOfRGB(30, 30, 30), lineGap, 32);
		g.SetColor(30, 30, 30);
		// The client's name and icon share the last line at the right edge of the box.
		g.DrawText(apdat_.characters_[quest.client_].name_, bx + bw - pad - 22 - 72, by + pad + (12 + lineGap) * (lines - 1) + 2, 72, 4);
		apdat_.DrawResident(g, bx + bw - pad - 8, by + pad + (12 + lineGap) * (lines - 1) + 12 + 1 + 2, 1, 2, apdat_.characters_[quest.client_]);
		if (quest.state_ == 0) {
			long remain = quest.GetPostedRemainingTime();
			if (remain != -1L) {
				int ry = by + pad + (12 + lineGap) * (lines - 1) + 2;
				g.SetColor(96, 96, 128);
				if (MyFormBase.Jp()) {
					g.DrawString(LT("あと"), bx + pad, ry);
				}
				g.DrawString(main.AppData.GetTimeTextUnit(remain), bx + pad + 70, ry, 4);
			}
		}

		int rightX = rect[7] - 10;
		y = by + bh + 6;
		g.SetColor(main.AppData.COLOR_LINE);
		g.DrawLine(rect[9] + 9, y + 14, rect[7] - 9, y + 14, 1);
		int valueX = x + 46;
		// Travel quests move the value column 12 px left to leave room for the level at the right.
		if (quest.questType_ == 1 || quest.questType_ == 2) {
			valueX -= 12;
		}
		g.SetColor(60, 100, 200);
		if (quest.questType_ == 0) {
			g.DrawString(LT("依頼品"), x, y);
			ItemData itemData = apdat_.itemData_[quest.questData_[0]];
			string text = itemData.name_;
			if (quest.questData_[1] > 1) {
				text = text + " x " + itemData.GetNumText(quest.questData_[1]);
			}
			apdat_.resCom_.DrawSeb(g, valueX, y - 1, 9, itemData.icon_);
			g.SetColor(30, 30, 30);
			// The item text is red while accepted but not yet clearable and blue whenever it is
			// clearable, whatever the state.
			if (quest.state_ == 1 && !quest.CheckClear()) {
				g.SetColor(255, 0, 0);
			}
			if (quest.CheckClear()) {
				g.SetColor(0, 0, 255);
			}
			g.DrawText(text, valueX + 20, y, rect[7] - 5 - (valueX + 20), 0);
		} else if (quest.questType_ == 3) {
			g.DrawString(LT("費用"), x, y);
			string cost = MyFormBase.YEN(quest.questData_[0]);
			apdat_.resCom_.DrawSeb(g, valueX, y - 1, 100, 0);
			g.SetColor(30, 30, 30);
			if (!quest.CheckClear()) {
				g.SetColor(255, 0, 0);
			}
			g.DrawString(cost, valueX + 20, y);
		} else if (quest.questType_ == 1 || quest.questType_ == 2) {
			g.DrawString(LT("行先"), x, y);
			AreaData field = quest.GetField();
			DrawFieldIcon(g, valueX, y - 3, field);
			g.SetColor(30, 30, 30);
			if (field.state_ == 0) {
				g.SetColor(255, 0, 0);
			}
			g.DrawString(field.name_, valueX + 20, y);
		} else if (quest.questType_ == 4) {
			g.DrawString(LT("遭難先"), x, y);
			AreaData field = quest.GetField();
			DrawFieldIcon(g, valueX, y - 3, field);
			g.SetColor(30, 30, 30);
			g.DrawString(field.name_, valueX + 20, y);
		}
		if (quest.questType_ == 1 || quest.questType_ == 2) {
			if (quest.level_ > 0) {
				apdat_.resCom_.DrawSeb(g, rightX - 24 - 13, y + 4, 10);
				apdat_.DrawNumImage(g, 88, quest.level_, rightX, y, 0, 4);
			}
		}
		y += 20;
		g.SetColor(main.AppData.COLOR_LINE);
		g.DrawLine(rect[9] + 9, y + 14, rect[7] - 9, y + 14, 1);
		g.SetColor(60, 100, 200);
		g.DrawString(LT("報酬"), x, y);
		int stamina = quest.GetStaminaCost();
		int prizeR = rect[7] - 10;
		// A stamina cost takes space at the right, so the prize area ends before it.
		if (stamina > 0) {
			prizeR = rightX - 24 - 13 - 5;
		}
		DrawQuestPrize(g, valueX, y, prizeR - valueX, quest);
		if (stamina > 0) {
			apdat_.DrawStamina(g, rightX - 24 - 13, y + 4, 0);
			apdat_.DrawNumImage(g, stamina <= (int)apdat_.save_.ints[25] ? 164 : 165, stamina, rightX, y + 1, 0, 4);
		}

		// コマンド
		y = GetBoxFooterY(rect[8]);
		// Commands follow state_: 0 is posted, 1 accepted, 2 in progress, 3 done.
		if (quest.state_ == 0) {
			if (quest.questType_ == 1 || quest.questType_ == 2) {
				g.SetColor(0, 0, 0);
				int[] res = DrawCommand(g, LT("開始する"), 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
			} else if (quest.questType_ == 3) {
				if (quest.CheckClear()) {
					apdat_.resGame_.DrawSeb(g, rect[9] + 20, y - 1, 37);
				}
				g.SetColor(0, 0, 0);
				if (!quest.CheckClear()) {
					g.SetColor(255, 0, 0);
				}
				// When the clear mark is drawn the button moves from 120 to 140 to make room.
				int[] res = DrawCommand(g, LT("資金提供する"), quest.CheckClear() ? 140 : 120, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
			} else {
				g.SetColor(0, 0, 0);
				if (quest.CheckClear()) {
					apdat_.resGame_.DrawSeb(g, rect[9] + 20, y - 1, 37);
					int[] res = DrawCommand(g, LT("依頼品を渡す"), 140, y, 2, true, 10, true);
					surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
				} else {
					// The accept button is greyed when the quest limit is reached, but its touch
					// region is still added.
					if (apdat_.GetAcceptQuestMax() <= apdat_.GetAcceptQuestNum()) {
						g.SetColor(128, 128, 128);
					}
					int[] res = DrawCommand(g, LT("引き受ける"), 120, y, 2, true, 10, true);
					surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
				}
			}
		} else if (quest.state_ == 1) {
			if (quest.CheckClear()) {
				apdat_.resGame_.DrawSeb(g, rect[9] + 20, y - 1, 37);
				g.SetColor(0, 0, 0);
				int[] res = DrawCommand(g, LT("依頼品を渡す"), 140, y, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
			} else {
				int[] res = DrawCommand(g, LT("キャンセルする"), 120, y, 2, true, 10, true, Graphics.GetColorOfRGB(255, 0, 0));
				surface.GameView.AddTouch(g, 2, res[0], res[1], res[2], res[3]);
			}
		} else if (quest.state_ == 2) {
			g.SetColor(30, 30, 30);
			long remain = main.AppData.ClampMin(quest.GetInvestTimeLength() - (main.AppData.GetTimeMillis() - quest.investStartTime_), 0L);
			g.DrawString(LT("完了まで <co=60,100,200><0></co> 必要です", main.AppData.GetTimeText(remain)), 120, y, 2);
		} else if (quest.state_ == 3) {
			g.SetColor(30, 30, 30);
			g.DrawString(LT("この依頼は達成済みです"), 120, y, 2);
		}

	}else if( type_ == TYPE_NOTICE ){

		int top = 0;
		// With arg2_ 1 the card moves 10 px down, and 20 px more while the battle form's state_ is
		// 5.
		if( arg2_ == 1 ){
			top += 10;
			if( apdat_.frmBattle_.state_ == 5 ){
				top += 20;
			}
		}
		// エリアカード
		apdat_.resField_.DrawSeb(g, 120, top, 16, arg1_);

		// エリアメッセージ
		int wx = 120;
		int wy = top - 7;
		// The text gets a dark shadow drawn at three one-pixel offsets, then the white text on
		// top.
		g.SetColor (0, 0, 0);
		g.DrawString( text_, wx+1, wy, 2 );
		g.DrawString( text_, wx+1, wy+1, 2 );
		g.DrawString( text_, wx, wy+1, 2 );
		g.SetColor(255,255,255);
		g.DrawString( text_, wx, wy, 2 );

		if( mode_ == 0 ){
			apdat_.resCom_.seb[62].Frame();
			apdat_.resCom_.DrawSeb( g, 210, top + 14-8, 62 );
			if( arg2_ == 1 )
			{
				// With arg2_ 1 only the card strip takes touches, which leaves the retry button
				// below it free.
				surface.GameView.AddTouch(g,2,20,top-14,200,28);
			}else{
				surface.GameView.AddTouch(2);
			}
		}

		// リトライ
		if( arg2_ == 1 ){
			// The retry button gets frame -1 unless mode_ is 1, where it follows frame_.
			int frame = -1;
			if( mode_ == 1 ){
				frame = frame_;
			}
			DrawRetryButton(g, 120, wy-50, frame);
		}

	}else{
		// Every type not handled above is drawn by _draw3.
		_draw3(g);
	}
}

	}
}
