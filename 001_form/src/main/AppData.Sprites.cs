using bririlin.unity.ui;
using bririlin.unity.form;
using java.lang;
using bririlin.unity;
using data;
using form;
using game;
using surface;

namespace main
{
    //# 
    //# 共通データ
    //#
    public partial class AppData : SaveRecorder
    {
		/// <summary>
		/// データのリストを取得する
		/// </summary>
		/// <returns>
		/// データの一覧
		/// {データの配列, rawリソースのインデックス}
		/// </returns>
		public object[][] GetDataList()
		{
			// Each row holds a data array and a raw resource index. An index of -1 means the table
			// has no raw resource.
			object[][] dataList = new object[][] {
				new object[] {characters_, new JInteger(-1)}
			,	new object[] {eventData_, new JInteger(-1)}
			,	new object[] {itemData_, new JInteger(4)}
			,	new object[] {jobData_, new JInteger(5)}
            ,   new object[] {airplaneData_, new JInteger(6)}
			,	new object[] {bulletData_, new JInteger(-1)}
			,	new object[] {partsCategoryData_, new JInteger(-1)}
            ,	new object[] {partsData_, new JInteger(7)}
			,	new object[] {areaData_, new JInteger(10)}
			,	new object[] {stageData_, new JInteger(11)}
			,	new object[] {creatureData_, new JInteger(12)}
			,	new object[] {specialEffectData_, new JInteger(-1)}
			,	new object[] {effectData_, new JInteger(-1)}
			,	new object[] {attributeData_, new JInteger(-1)}
			,	new object[] {questData_, new JInteger(18)}
			,	new object[] {mapEventData_, new JInteger(19)}
			,	new object[] {trainingData_, new JInteger(21)}
			,	new object[] {technologyData_, new JInteger(29)}
			,	new object[] {floorData_, new JInteger(35)}
			,	new object[] {townData_, new JInteger(37)}
			,	new object[] {decorationData_, new JInteger(39)}
			,	new object[] {teamRatingData_, new JInteger(-1)}
			,	new object[] {specialEffectData_, new JInteger(42)}
			,	new object[] {residentTalkData_, new JInteger(43)}
			,	new object[] {photoBonusData_, new JInteger(49)}
			,	new object[] {lotData_, new JInteger(50)}
			,	new object[] {wappenData_ , new JInteger(-1)}
			,	new object[] {campaignData_ , new JInteger(55)}
			,	new object[] {gameData_ , new JInteger(59)}
			};
			
			return dataList;
		}

		//
		//# 描画関連
		//
		
		/// <summary>
		/// ウィンドウを表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='GWidth'>
		/// 幅
		/// </param>
		/// <param name='GHeight'>
		/// 高さ
		/// </param>
		/// <param name='GTop'>
		/// GTop.
		/// </param>
		/// <param name='T_S'>
		/// T_S.
		/// </param>
		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S)
		{
			DrawWindow(g, GWidth, GHeight, GTop, T_S, 120);
		}
		/// <summary>
		/// ウィンドウを表示する(xを自由指定できるバージョン)
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='GWidth'>
		/// 幅
		/// </param>
		/// <param name='GHeight'>
		/// 高さ
		/// </param>
		/// <param name='GTop'>
		/// Gyop.
		/// </param>
		/// <param name='T_S'>
		/// T_S.
		/// </param>
		/// <param name='center'> xを中央に表示するか
		/// center.
		/// </param>
		public void DrawWindow(Graphics g, int GWidth, int GHeight, int GTop, string T_S, int center)
		{
			GameView gameView = GameView.GetInstance();

			int width = 240;
			int height = 240;


			// The window is centred on a 240 by 240 area, and GTop shifts it vertically. For
			// example, with GWidth 200, the left edge is 120 - 100 = 20.
			int jxx = (width / 2 - GWidth / 2);
			int jyy = (height / 2 - GHeight / 2) + GTop;

			
			//# タイトル枠
			int[] sprt = resCom_.seb[46].GetSprite(1, 0);
			int x = jxx + 0;
			int y = jyy + 0;
			int dw = GWidth;
			int dh = sprt[5];
			g.SetColor(112, 77, 77);
			g.DrawRect2(x - 1, y - 1, dw + 2, dh + 2);
			// The title bar is tiled across the window width in steps of the sprite width. The
			// last tile is clipped to the width that is left.
			for(int xx = 0; xx < dw; xx += sprt[4]){
				int dw2 = ClampMax(dw - xx, sprt[4]);
				if(dw2 > 0){
					g.DrawImage(resCom_.img[sprt[1]], x + xx + sprt[6], y + sprt[7], sprt[2], sprt[3], dw2, sprt[5]);
				}
			}
			
			g.SetColor(10, 0, 14);
			
			// The value 34 is the anchor for the title text, which is placed at the centre of the
			// bar.
			g.DrawString(T_S, x + dw / 2, y + dh / 2 + 1, 34);
			
			//#　外枠
			Seb seb = resCom_.seb[50];
			sprt = seb.GetSprite(0, 0);
			x = jxx;
			y = y + dh + 1;
			dw = GWidth;
			// The body fills the rest of the window below the title bar and its 1-pixel border.
			// Together they stay within GHeight.
			int dh2 = jyy + GHeight - y;
			g.SetColor(52, 41, 35);
			g.DrawRect2(x - 1, y - 1 + 1, dw + 2, dh2 + 2 - 1);
			g.SetColor(126, 127, 113);
			g.FillRect(x, y, dw, dh2);
		}
		
		/// <summary>
		/// 枠を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='BoxX1'>
		/// Box x1.
		/// </param>
		/// <param name='BoxY1'>
		/// Box y1.
		/// </param>
		/// <param name='BoxX2'>
		/// Box x2.
		/// </param>
		/// <param name='BoxY2'>
		/// Box y2.
		/// </param>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2){
			DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}

		/// <summary>
		/// 枠を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='BoxX1'>
		/// Box x1.
		/// </param>
		/// <param name='BoxY1'>
		/// Box y1.
		/// </param>
		/// <param name='BoxX2'>
		/// Box x2.
		/// </param>
		/// <param name='BoxY2'>
		/// Box y2.
		/// </param>
		/// <param name='head'>
		/// Head.
		/// </param>
		public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			int Width = BoxX2 - BoxX1;
			int Height = BoxY2 - BoxY1;	
			int x = BoxX1;
			int y = BoxY1;
			int x2 = BoxX1 + Width;
			int y2 = BoxY1 + Height;

			DrawBoxFrame(g, BoxX1, BoxY1, BoxX2, BoxY2, head);
			
			// The fill is inset 3 pixels on every side to leave the frame's border visible.
			x += 3; y += 3;
			x2 -= 3; y2 -= 3;
			g.SetColor(255, 247, 209);
			g.FillRect(x, y, x2 - x, y2 - y);
		}

		/// <summary>
		/// 枠を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='BoxX1'>
		/// Box x1.
		/// </param>
		/// <param name='BoxY1'>
		/// Box y1.
		/// </param>
		/// <param name='BoxX2'>
		/// Box x2.
		/// </param>
		/// <param name='BoxY2'>
		/// Box y2.
		/// </param>
		public void DrawBoxFrame(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2){
			DrawBoxFrame(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
		}
		
		public void DrawBoxFrame(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
		{
			int Width = BoxX2 - BoxX1;
			int Height = BoxY2 - BoxY1;	
			int x = BoxX1;
			int y = BoxY1;
			int x2 = BoxX1 + Width;
			int y2 = BoxY1 + Height;

            Seb seb = resCom_.seb[5];
            int[] sprt = seb.GetSprite(0, 0);
            // The frame uses 3-pixel edges. The side strips stretch to Height - 3, the corners sit
            // at the bottom, and the top and bottom strips span Width - 6 between the side edges.
            g.DrawImage(resCom_.img[sprt[1]], x, y, sprt[2], sprt[3], sprt[4], Height - 3);

			resCom_.DrawSeb(g, x, y2 - 3, 5, 1);
            sprt = seb.GetSprite(2, 0);
            g.DrawImage(resCom_.img[sprt[1]], x2 - 3, y, sprt[2], sprt[3], sprt[4], Height - 3);

			resCom_.DrawSeb(g, x2 - 3, y2 - 3, 5, 3);
            sprt = seb.GetSprite(4, 0);
            g.DrawImage(resCom_.img[sprt[1]], x + 3, y, sprt[2], sprt[3], Width - 6, sprt[5]);

            sprt = seb.GetSprite(5, 0);
            g.DrawImage(resCom_.img[sprt[1]], x + 3, y2 - 3, sprt[2], sprt[3], Width - 6, sprt[5]);
		}

		/// <summary>
		/// 枠回りにあるアクセサリーを表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='BoxX1'>
		/// Box x1.
		/// </param>
		/// <param name='BoxY1'>
		/// Box y1.
		/// </param>
		/// <param name='BoxY2'>
		/// Box y2.
		/// </param>
		public void DrawBoxRing(Graphics g, int BoxX1, int BoxY1, int BoxY2)
		{
			int h = BoxY2 - BoxY1;
			int cx = BoxX1;
			int cy = BoxY1;
			int y2 = (BoxY1 + h);

			for (int i = cy + 7; i < y2 - 10; i += 11)
			{
			}
		}

		/// <summary>
		/// 会話用枠を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='BoxX1'>
		/// Box x1.
		/// </param>
		/// <param name='BoxY1'>
		/// Box y1.
		/// </param>
		/// <param name='BoxX2'>
		/// Box x2.
		/// </param>
		/// <param name='BoxY2'>
		/// Box y2.
		/// </param>
		public void DrawTalkBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
		{
			int Width = BoxX2 - BoxX1;
			int Height = BoxY2 - BoxY1;	
			int x = BoxX1;
			int y = BoxY1;
			int x2 = BoxX1 + Width;
			int y2 = BoxY1 + Height;

			Seb seb = resCom_.seb[5];
			int[] sprt = seb.GetSprite(0, 0);
			g.DrawImage(resCom_.img[sprt[1]], x, y, sprt[2], sprt[3], sprt[4], Height - 3);

			resCom_.DrawSeb(g, x, y2 - 3, 5, 1);
			sprt = seb.GetSprite(2, 0);
			g.DrawImage(resCom_.img[sprt[1]], x2 - 3, y, sprt[2], sprt[3], sprt[4], Height - 3);

			resCom_.DrawSeb(g, x2 - 3, y2 - 3, 5, 3);
			sprt = seb.GetSprite(4, 0);
			g.DrawImage(resCom_.img[sprt[1]], x + 3, y, sprt[2], sprt[3], Width - 6, sprt[5]);

			sprt = seb.GetSprite(5, 0);
			g.DrawImage(resCom_.img[sprt[1]], x + 3, y2 - 3, sprt[2], sprt[3], Width - 6, sprt[5]);

			x += 3; y += 3;
			x2 -= 3; y2 -= 3;
			g.SetColor(255, 247, 209);
			g.FillRect(x, y, x2 - x, y2 - y);
		}

		/// <summary>
		/// 円弧で囲まれた矩形を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='w'>
		///  表示する幅
		/// </param>
		/// <param name='h'>
		/// 表示する高さ
		/// </param>
		/// <param name='r'>
		/// 角の半径
		/// </param>
		public void DrawArcRect(Graphics g, int x, int y, int w, int h, int r)
		{
			// Straight edges stop r pixels short of each corner, and quarter arcs close the gaps.
			// The angles are in degrees, counter-clockwise from the right.
			g.DrawLine(x, y + r, x, y + h - r, 1);
			g.DrawLine(x + w, y + r, x + w, y + h - r, 1);

			g.DrawLine(x + r, y, x + w - r, y, 1);
			g.DrawLine(x + r, y + h, x + w - r, y + h, 1);

			g.DrawArc(x, y, r * 2, r * 2, 90.0f, 90.0f, 1);
			g.DrawArc(x, y + h - r * 2, r * 2, r * 2, 180.0f, 90.0f, 1);
			g.DrawArc(x + w - r * 2, y, r * 2, r * 2, 0.0f, 90.0f, 1);
			g.DrawArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 270.0f, 90.0f, 1);
		}

		/// <summary>
		/// 円弧で囲まれた塗りつぶし矩形を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='w'>
		///  表示する幅
		/// </param>
		/// <param name='h'>
		/// 表示する高さ
		/// </param>
		/// <param name='r'>
		/// 角の半径
		/// </param>
		public void FillArcRect(Graphics g, int x, int y, int w, int h, int r)
		{
			// The fill is built from rectangles plus four quarter discs. A w or h smaller than 2r
			// gives negative rectangle sizes.
			int r2 = r * 2;

			g.FillRect(x, y + r, r, h - r2);
			g.FillRect(x + w - r, y + r, r, h - r2);

			g.FillRect(x + r, y, w - r2, r);
			g.FillRect(x + r, y + h - r, w - r2, r);

			g.FillRect(x + r, y + r, w - r2, h - r2);
	
			g.FillArc(x, y, r * 2, r * 2, 90.0f, 90.0f);
			g.FillArc(x, y + h - r * 2, r * 2, r * 2, 180.0f, 90.0f);
			g.FillArc(x + w - r * 2, y, r * 2, r * 2, 0.0f, 90.0f);
			g.FillArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 270.0f, 90.0f);
		}

		/// <summary>
		/// 円弧で囲まれた矩形を塗りつぶして表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='w'>
		///  表示する幅
		/// </param>
		/// <param name='h'>
		/// 表示する高さ
		/// </param>
		/// <param name='r'>
		/// 角の半径
		/// </param>
		/// <param name='r0'>
		/// 塗りつぶし色 0
		/// </param>
		/// <param name='g0'>
		/// 塗りつぶし色 1
		/// </param>
		/// <param name='b0'>
		/// 塗りつぶし色 2
		/// </param>
		/// <param name='r1'>
		/// 枠色 0
		/// </param>
		/// <param name='g1'>
		/// 枠色 1
		/// </param>
		/// <param name='b1'>
		/// 枠色 2
		/// </param>
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int r0, int g0, int b0, int r1, int g1, int b1)
		{
			g.SetColor(Graphics.GetColorOfRGB(r0, g0, b0));
			// The fill is inset 1 pixel and the outline is drawn at w - 1 and h - 1, so the
			// outline stays inside the w by h box and covers the fill's edge.
			FillArcRect(g, x + 1, y + 1, w - 2, h - 2, r);
			g.SetColor(Graphics.GetColorOfRGB(r1, g1, b1));
			DrawArcRect(g, x, y, w - 1, h - 1, r);
		}

		/// <summary>
		/// 円弧で囲まれた矩形を塗りつぶして表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='w'>
		///  表示する幅
		/// </param>
		/// <param name='h'>
		/// 表示する高さ
		/// </param>
		/// <param name='r'>
		/// 角の半径
		/// </param>
		/// <param name='color1'>
		/// 塗りつぶし色
		/// </param>
		/// <param name='color2'>
		/// 枠色
		/// </param>
		public void DrawFillArcRect(Graphics g, int x, int y, int w, int h, int r, int color1, int color2)
		{
			g.SetColor(color1);
			FillArcRect(g, x + 1, y + 1, w - 2, h - 2, r);
			g.SetColor(color2);
			DrawArcRect(g, x, y, w - 1, h - 1, r);
		}

		/// <summary>
		/// 3Dボックスを描画する
		/// </summary>
		/// <param name='g'>
		/// グラフィックオブジェクト
		/// </param>
		/// <param name='offset_x'>
		/// 表示位置offset x
		/// </param>
		/// <param name='offset_y'>
		/// 表示位置offset y
		/// </param>
		/// <param name='width'>
		/// 幅
		/// </param>
		/// <param name='height'>
		/// 高さ
		/// </param>
		/// <param name='colors'>
		/// 色指定
		/// colors[4][]で、 左上 背景 左と上 右と下 の色(RGB指定)を指定する
		/// </param>
		public void Draw3DBox(Graphics g, int offset_x, int offset_y, int width, int height, int[][] colors)
		{
			int ox = offset_x;
			int oy = offset_y;
			int w = width;
			int h = height;

			// colors[0] is the 1-pixel outer rectangle, colors[2] is the inner top and left
			// highlight, colors[3] is the inner bottom and right shade, and colors[1] is the fill
			// inset by 2 pixels.
			g.SetColor(Graphics.GetColorOfRGB(colors[0][0], colors[0][1], colors[0][2]));
			g.DrawRect(ox, oy, w - 1, h - 1);

			ox += 1;
			oy += 1;
			int w2 = (width - 2);
			int h2 = (height - 2);

			g.SetColor(Graphics.GetColorOfRGB(colors[2][0], colors[2][1], colors[2][2]));
			g.DrawLine(ox, oy, ox + w2 - 1, oy, 1);
			g.DrawLine(ox, oy + 1, ox, oy + h2 - 2, 1);

			g.SetColor(Graphics.GetColorOfRGB(colors[3][0], colors[3][1], colors[3][2]));
			g.DrawLine(ox, oy + h2 - 1, ox + w2 - 1, oy + h2 - 1, 1);
			g.DrawLine(ox + w2 - 1, oy + 1, ox + w2 - 1, oy + h2 - 2, 1);

			int ox2 = (offset_x + 2);
			int oy2 = (offset_y + 2);
			int w3 = (width - 4);
			int h3 = (height - 4);

			g.SetColor(Graphics.GetColorOfRGB(colors[1][0], colors[1][1], colors[1][2]));
			g.FillRect(ox2, oy2, w3, h3);
		}

		/// <summary>
		/// 指定したフォームが最上面にあるかチェックする
		/// </summary>
		/// <param name='formBase'>
		/// チェックするフォーム
		/// </param>
		/// <returns>
		/// true: 最上面にある
		/// </returns>
		public bool IsTopForm(FormBase formBase)
		{
			FormManager formManager = FormManager.GetInstance();

			// This compares by reference against the form currently on top of the form manager.
			return formBase == formManager.GetTopForm();
		}

		/// <summary>
		/// Draws the seb.
		/// </summary>
		/// <returns>描画領域.</returns>
		/// <param name="g">G.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="seb">Seb.</param>
		/// <param name="imgs">Imgs.</param>
		/// <param name="frame">Frame.</param>
		/// <param name="w1000">The 1000.</param>
		/// <param name="h1000">The 1000.</param>
		public int[] DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int w1000, int h1000)
		{
			return DrawSeb(g, x, y, seb, imgs, frame, w1000, h1000, -1, -1);
		}

		/// <summary>
		/// Draws the seb.
		/// </summary>
		/// <param name="g">G.</param>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="seb">Seb.</param>
		/// <param name="imgs">Imgs.</param>
		/// <param name="frame">Frame.</param>
		/// <param name="w1000">The 1000.</param>
		/// <param name="h1000">The 1000.</param>
		/// <param name="maxWidth">Max width.</param>
		/// <param name="maxHeight">Max height.</param>
		public int[] DrawSeb(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int w1000, int h1000, int maxWidth, int maxHeight)
		{
			// drawSeb_tmp is a shared buffer that every call overwrites. A caller must copy the
			// four values before calling DrawSeb again.
			drawSeb_tmp[0] = x;
			drawSeb_tmp[1] = y;
			drawSeb_tmp[2] = 0;
			drawSeb_tmp[3] = 0;

			// The rates are clamped to 0..1000, so this overload can shrink but never
			// enlarge beyond the maxWidth or maxHeight base size.
			w1000 = Clamp(w1000, 0, 1000);
			h1000 = Clamp(h1000, 0, 1000);

			// At a zero rate nothing is drawn, and the returned area is {x, y, 0, 0}.
			if(w1000 <= 0 || h1000 <= 0){
				return drawSeb_tmp;
			}

			int index = 0;
			// Each sprite row is read by position: [1] image index (negative means skip), [2],[3]
			// source x and y, [4],[5] width and height, [6],[7] draw offset from x and y.
			foreach (int[] sprt in seb.GetSprites(frame)) {
				if (sprt[1] < 0) {
					continue;
				}


				// A value of -1 for maxWidth or maxHeight means each sprite uses its own cell size
				// as the base.
				int mw = maxWidth;
				int mh = maxHeight;
				if (mw == -1) {
					mw = sprt[4];
				}
				if (mh == -1) {
					mh = sprt[5];
				}


				Image img = imgs[sprt[1]];

				// 1000が1倍のレート.　
				int width = (mw -  1) * w1000 / 1000;
				int height = (mh - 1) * h1000 / 1000;

				if (w1000 > 0) {
					width += 1;
				}
				if (h1000 > 0) {
					height += 1;
				}
				// With a null Graphics nothing is drawn, but the area is still computed, so the
				// call can be used to measure a frame.
				if (g != null) {
					// The image is stretched only when the scaled size is larger than the source
					// cell. Otherwise it is drawn unscaled and clipped to width by height, so
					// shrinking crops rather than squeezes.
					if (sprt[4] < width ||
					    sprt[5] < height) {
						g.DrawScaledImage(img, x + sprt[6], y + sprt[7], 
							width,
							height,
							sprt[2], sprt[3],
							ClampMax(width, sprt[4]),
	                          ClampMax(height, sprt[5])
						);
					} else {
						g.DrawImage(img, x + sprt[6], y + sprt[7], 
						sprt[2], sprt[3], 
							width,
						            height
						);
					}
				}

				// These far-edge values are overwritten by the index-0 branch below, so only the
				// minimum position and the largest single sprite size survive in the result.
				int w = x + sprt[6] + width;
				if (drawSeb_tmp[0] < w) {
					drawSeb_tmp[0] = w;
				}
				int h = y + sprt[7] + height;
				if (drawSeb_tmp[1] < h) {
					drawSeb_tmp[1] = h;
				}

				int dx = x + sprt[6];
				int dy = y + sprt[7];
				// The first drawn sprite seeds the area. Later sprites widen it to the smallest
				// left and top and the largest width and height. Skipped sprites don't advance
				// index.
				if (index == 0) {
					drawSeb_tmp[0] = dx;
					drawSeb_tmp[1] = dy;
					drawSeb_tmp[2] = width;
					drawSeb_tmp[3] = height;
				} else {
					if (dx < drawSeb_tmp[0]) {
						drawSeb_tmp[0] = dx;
					}
					if (dy < drawSeb_tmp[1]) {
						drawSeb_tmp[1] = dy;
					}
					if (width > drawSeb_tmp[2]) {
						drawSeb_tmp[2] = width;
					}
					if (height > drawSeb_tmp[3]) {
						drawSeb_tmp[3] = height;
					}
				}

				index += 1;
			}



			return drawSeb_tmp;
		}

		/// <summary>
		/// 横にN回述べて描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='seb'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='imgs'>
		/// 画像の一覧
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='ucnt'>
		/// 横に描画する回数
		/// </param>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt)
		{
			foreach(int[] sprite in seb.GetSprites(frame)){
				if(sprite[1] < 0){
					continue;
				}
				Image img = imgs[sprite[1]];
				// The source is shifted right by ucnt cells. If that cell would reach the image's
				// right edge, the base cell is used instead, so an out-of-range ucnt falls back to
				// frame 0.
				if(sprite[2] + ucnt * sprite[4] + sprite[4] < img.GetWidth()){
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2] + ucnt * sprite[4], sprite[3], sprite[4], sprite[5]);
				}
				else{
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
		
		/// <summary>
		/// SEBの指定したレイヤーを横に何回か述べて描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='seb'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='imgs'>
		/// 画像の一覧
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='layer'>
		/// 取得するレイヤー
		/// </param>
		/// <param name='ucnt'>
		/// 横に描画する回数
		/// </param>
		public void DrawSebU(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt)
		{
			{
				int[] sprite = seb.GetSprite(frame, layer);
				Image img = imgs[sprite[1]];
				// This is the same fallback as the all-layer version, applied to a single layer.
				// Unlike that version, a negative image index is not skipped here.
				if(sprite[2] + ucnt * sprite[4] + sprite[4] < img.GetWidth())
				{
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2] + ucnt * sprite[4], sprite[3], sprite[4], sprite[5]);
				}
				else{
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
		
		/// <summary>
		/// 縦にN回述べて描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='seb'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='imgs'>
		/// 画像の一覧
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='vcnt'>
		/// 縦に描画する回数
		/// </param>
		public void DrawSebV(Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt)
		{
			foreach(int[] sprite in seb.GetSprites(frame)){
				if(sprite[1] < 0){
					continue;
				}
				Image img = imgs[sprite[1]];
				// This is the vertical counterpart: the source moves down vcnt cells, and it falls
				// back to the base cell when the next cell would pass the image's bottom edge.
				if(sprite[3] + vcnt * sprite[5] + sprite[5] < img.GetHeight()){
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2], sprite[3] + vcnt * sprite[5], sprite[4], sprite[5]);
				}
				else{
					g.DrawImage(img, x + sprite[6], y + sprite[7], 
								sprite[2], sprite[3], sprite[4], sprite[5]);
				}
			}
		}
		
		/// <summary>
		/// SEBを描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='seb'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='img'>
		/// 使用する画像
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image img, int frame)
		{
			foreach(int[] sprite in seb.GetSprites(frame)){
				if(sprite[1] < 0){
					continue;
				}
				g.DrawImage(img, x + sprite[6], y + sprite[7], 
						sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		/// <summary>
		/// SEBを左右反転して描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='seb'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='imgs'>
		/// 使用する画像一覧
		/// </param>
		public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs)
		{
			foreach(int[] sprite in seb.GetSprites(frame)){
				// Id値がマイナス...表示しない
				if(sprite[1] < 0){
					continue;
				}
				// Mirroring the offset about x means the sprite's right edge lands at x - offset.
				// The cell itself is drawn unflipped.
				g.DrawImage(imgs[sprite[1]], x - sprite[6] - sprite[4], y + sprite[7], 
						sprite[2], sprite[3], sprite[4], sprite[5]);
			}
		}

		/// <summary>
		/// 人間を描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='sebId'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='chara'>
		/// 表示する キャラクター
		/// </param>
		/// <param name='flag'>
		/// 表示する時のフラグ
		/// </param>
		/// <param name='headDir'>
		/// 顔の向きのオフセット
		/// </param>
		/// <param name='layer'>
		/// 表示するレイヤー
		/// </param>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, int chara, int flag = 0, int headDir = 0, int layer = -1)
		{
			// The character is looked up by its index in characters_.
			DrawHuman(g, x, y, sebId, frame, characters_[chara], flag, headDir, layer);
		}

		/// <summary>
		/// 人間を描画する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='sebId'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='chara'>
		/// 表示する キャラクター
		/// </param>
		/// <param name='flag'>
		/// 表示する時のフラグ
		/// </param>
		/// <param name='headDir'>
		/// 顔の向きのオフセット
		/// </param>
		/// <param name='layer'>
		/// 表示するレイヤー
		/// </param>
		public void DrawHuman(Graphics g, int x, int y, int sebId, int frame, Character chara, int flag = 0, int headDir = 0, int layer = -1)
		{
			// A character without a head index is drawn as a resident instead. Only body sets 1, 3
			// and 2 map to a resident, and any other set draws nothing.
			if(chara.head_ == -1){
				int resident = -1;
				if(sebId == 1){
					resident = 1;
					// For resident drawing, the body-1 frame order is remapped: 0 becomes 2, 1
					// becomes 0, 2 becomes 3, and 3 becomes 1.
					switch(frame){
					case 0: frame = 2; break;
					case 1: frame = 0; break;
					case 2: frame = 3; break;
					case 3: frame = 1; break;
					}
				}
				else if(sebId == 3){
					resident = 0;
				}
				else if(sebId == 2){
					resident = 2;
				}
				if(resident != -1){
					DrawResident(g, x, y, resident, frame, chara);
				}
				return;
			}
			Character ch = chara;
			int[][] sprites = resBody_.seb[sebId].GetSprites(frame);
			int index0 = 0;
			int index1 = sprites.Length - 1;
			if(layer != -1){
				int[] indexes = GetLayerRange(layer);
				index0 = indexes[0];
				index1 = indexes[1];
			}
			int aura = ch.auraLevel_;
			// An active aura type overrides the character's own aura level.
			if(ch.useAuraType_ != -1){
				aura = ch.useAuraLevel_;
			}

			// The aura is drawn before the body, so it sits behind the character. Body sets 0, 1,
			// 4 and 24 never show it.
			if(aura != -1 && sebId != 1 &&  
			   sebId != 0 &&  sebId != 4 && sebId != 24){
				FormManager manager = FormManager.GetInstance();
				int x2 = 0;
				int y2 = 0;

				// There are two frames per aura level, and they alternate every 2 loop ticks. For
				// example, level 3 at loopCounter_ 6 gives 3 * 2 + 1 = 7. Body sets whose set id
				// is 1 or 4 use the same frames offset by 20.
				int frame2 = aura * 2 + manager.loopCounter_ / 2 % 2;
				if(BODY_PARAMS[sebId][1] == 1 || BODY_PARAMS[sebId][1] == 4){
					frame2 += 20;
				}
				resCom_.DrawSeb(g, x + x2, y + y2, 156, frame2);
			}
			
			//それぞれの部分描画
			DrawChara(g, x, y, sebId, frame, chara, flag, headDir, layer);
			if(aura == -1){
				if(BODY_PARAMS[sebId][4] != 0){
					//守護者のオーラ
					FormManager formManager = FormManager.GetInstance();

					bool isDraw = false;
					// For types 3 and 4, the aura shows when any wappen has been obtained. A
					// BODY_PARAMS value of 2 further limits it to when form 0 has id 10.
					if(chara.type_ == 3 || chara.type_ == 4){
							//パーティの時、WappenDataのHasGetチェック
						for(int i = 0; i < wappenData_.Length; i++){
							WappenData data = wappenData_[i];
							if(data != null && data.HasGet()){
									isDraw = true;
							}
						}
						FormBase form = formManager.GetForm(0);
						if(BODY_PARAMS[sebId][4] == 2 && form.GetId() != 10){
							isDraw = false;
						}
					}
					else{
						//結界状態のときはオーラを表示する
						if(chara.GetSpiritAuraRatio() > 0){
							isDraw = true;
						}
					}
					if(isDraw){
						// This aura is drawn after the body, so it overlays the character. It
						// cycles through the seb's frames once every 2 ticks.
						resCom_.DrawSeb(g,  x,  y,  RESCOM_WAPPEN_AURA, formManager.loopCounter_ / 2 %  resCom_.seb[RESCOM_WAPPEN_AURA].GetMaxFrame());
					}
				}
			}
		}
		
		/// <summary>
		/// キャラクターの各パーツを表示する
		/// </summary>
		/// <param name='g'>
		/// Graphics オブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		///  y 座標
		/// </param>
		/// <param name='sebId'>
		///  Seb オブジェクト
		/// </param>
		/// <param name='frame'>
		/// 描画するフレーム
		/// </param>
		/// <param name='flag'>
		/// 表示時のフラグ
		/// </param>
		/// <param name='headDir'>
		/// 頭の方向
		/// </param>
		/// <param name='layer'>
		/// 表示するレイヤー
		/// </param>
		public void DrawChara(Graphics g, int x, int y, int sebId, int frame, Character chara, int flag = 0, int headDir = 0, int layer = -1)
		{
			Character ch = chara;
			int[][] sprites = resBody_.seb[sebId].GetSprites(frame);
			int index0 = 0;
			int index1 = sprites.Length - 1;
			if(layer != -1){
				int[] indexes = GetLayerRange(layer);
				index0 = indexes[0];
				index1 = indexes[1];
			}

			//それぞれの部分描画
			if(sebId == 1){
				// On body set 1 the whole figure is raised by the head offset, while the body
				// parts below are lengthened by the same amount. This keeps the feet in place.
				y -= ch.GetHeadOffset();
			}
			
			for(int i = index0; i <= index1; i++){
				int[] sprite = sprites[i];
				int sw = sprite[2];
				int sh = sprite[3];
				int width = sprite[4];
				int height = sprite[5];
				int dx = sprite[6];
				int dy = sprite[7];
				int imgIndex = sprite[1];
				if(imgIndex < 0){
					continue;
				}
				
				Image img = null;
				bool isHead = false;
				// An image index of 0 marks the head slot. The image comes from the character's
				// head sheet, not from the body sheet.
				if(imgIndex == 0){
					imgIndex = ch.head_;
					img = resHead_.img[imgIndex];
					isHead = true;


	                // 顔の向きのSEB
	                if (headDir != 0)
	                {
	                    // With a body set, the head cell is taken from the sibling seb turned
	                    // headDir steps around a 4-direction cycle. Adding 4 keeps a negative
	                    // headDir in range: index 0 with headDir -1 gives 3.
	                    int setId = BODY_PARAMS[sebId][1];
	                    if(setId != -1){
	                        int ii = 0;
							for(int j = 0; j < BODY_SETS[setId].Length; j++){
								if(BODY_SETS[setId][j] == sebId){
									ii = j;
									break;
								}
							}
	                        // If sebId is not found in its set, ii stays 0, and the turn is
	                        // counted from the set's first entry.
	                        ii = (ii + headDir + 4) % 4;

	                        int[][] sprites2 = resBody_.seb[BODY_SETS[setId][ii]].GetSprites(frame);
							for(int j = 0; j < sprites2.Length; j++){
								if(sprites2[j][1] == 0){
		                            sprite = sprites2[j];
		                            sw = sprite[2];
		                            sh = sprite[3];
		                            break;
								}
							}
	                    }
	                    else{
	                        // Without a set, the head sheet is taken to hold one 32-pixel row per
	                        // direction. The row is replaced by headDir, so a headDir of 1 selects
	                        // row 32.
	                        sh = (sh % 32) + headDir * 32;
	                    }
	                }

					// The head offset is applied here, except for body sets 0 and 24.
					if(sebId != 0 && sebId != 24){
						dy += ch.GetHeadOffset();
					}
				}
				else if(imgIndex >= 10){
					if(BODY_PARAMS[sebId][3] == -1){
						img = resBody_.img[imgIndex + ch.gender_];
					}
					else {
						int index = ch.GetBody(BODY_PARAMS[sebId][3]);
						if(index == -1){
							img = resBody_.img[imgIndex];
						}
						else{
							imgIndex = 10 + index;
							img = resBody_.img[imgIndex];
						}
					}
					if(sebId == 1){
						height += ch.GetHeadOffset();
					}
				}
				else if(imgIndex == 6){
					//モデル特殊．酒場のお客さんは飲んでいる。
					if(chara.drink_ != -1){
						int cx = x;
						int cy = y + ch.GetHeadOffset();
						if(sebId == 21){
							resPub_.DrawSeb(g, cx, cy, 22 + chara.drink_ * 2, 2);
						}
						if(sebId == 23){
							resPub_.DrawSeb(g, cx, cy, 22 + chara.drink_ * 2, 3);
						}
						if(sebId == 20){
							resPub_.DrawSeb(g, cx, cy, 23 + chara.drink_ * 2, 2);
						}
						if(sebId == 22){
							resPub_.DrawSeb(g, cx, cy, 23 + chara.drink_ * 2, 3);
						}
					}
				}
				else{
					img = resBody_.img[imgIndex];
				}

				if(img != null)
				{
					// The two flip flags are packed into one mode, with sprite[8] as bit 0 and
					// sprite[9] as bit 1. The mode is reset to 0 after drawing, so the next part
					// doesn't inherit it.
					int flipMode = sprite[8] + sprite[9] * 2;
					if (flipMode != 0) {
						g.SetFlipMode(flipMode);
					}
					int cx = x;
					int cy = y;
					// When local matrices are supported, the part offset goes into a pushed
					// matrix, so flipping happens around the part's own origin. Otherwise the
					// offset is added to the position directly. The later pop must use the same
					// check.
					if(g.CheckLocalMatrix())
					{
						Matrix mat = new Matrix();
						mat.SetTranslate(dx, dy);
						g.PushMatrix(mat);
					}
					else
					{
						cx += dx;
						cy += dy;
					}
					g.DrawImage(img, cx, cy, 
							sw, sh, width, height);
					// 装備している帽子を重ねて描画
					if(isHead && chara != null){
						int cap = -1;
						// When several equipped items define a head image, the last one in equips_
						// wins. The hat is drawn with the head's source rectangle, so the cap
						// sheet must share the head sheet's layout.
						for(int j = 0; j < chara.equips_.Length; j++){
							if(chara.equips_[j] == null){
								continue;
							}
							ItemData equipData = chara.equips_[j].GetData();
							if(equipData.equipHead_ != -1){
								cap = equipData.equipHead_;
							}
						}
						if(cap != -1){
							g.DrawImage(resCap_.img[cap], cx, cy, 
								sw, sh, width, height);
						}
					}
					if(g.CheckLocalMatrix())
					{
						g.PopMatrix();
					}
					if(flipMode != 0){
						g.SetFlipMode(0);
					}
				}
			}
		}

		/// <summary>
		/// 娘を表示する
		/// </summary>
		/// <param name='g'>
		/// Graphicsオブジェクト
		/// </param>
		/// <param name='x'>
		/// x座標
		/// </param>
		/// <param name='y'>
		/// y座標
		/// </param>
		/// <param name='fighter'>
		/// 表示する娘
		/// </param>
		/// <param name='frame'>
		/// 表示するフレーム
		/// </param>
		/// <param name='shadow'>
		/// 表示の時に影をつけるかどうか
		/// </param>
		public void DrawFighter(Graphics g, int x, int y, Fighter fighter, int frame, bool shadow)
		{
			// This uses the default trailing arguments 0 and 100.
			DrawFighter(g, x, y, fighter, frame, shadow, 0, 100);
		}
	}
}
