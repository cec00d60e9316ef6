/*
 * Draws one of several sub-form screens for the base's rooms, picked by type_: the room grid for
 * choosing a room to rework, a single room's info or removal view, the choice of a room to build,
 * the choice of a part's special effect or weapon attribute, the paint color list, the painting
 * animation and the pupil manager; any other type goes to _draw5a. Each branch opens a window with
 * DrawWindow and lays out its content from the returned coordinate array, then registers touch
 * regions with GameView.AddTouch. Those ids put a tag in the high bits and the row, column or list
 * index in the low bits. Selection lives in select_ and select2_, scrolling in scrollValue_, and
 * animation timing in frame_ and loopCounter_. The lists qlist1_, list1_, list5_ and floorTable_
 * are only read here, so they must be filled before drawing.
 */
using java.util;
using java.lang;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;
using bririlin.unity.graph;
using game.room;
using main;

namespace form
{
	// ------------------------------
	// 内蔵サブフォーム用のフォームクラス
	// ------------------------------

	public	partial	class	SubForm	: MyFormBase	, JRunnable
	{
		//■基地　格納庫描画
		//・格納庫位置決め
		//-----------------------------
		void	_draw5( Graphics	g )
		{
			// Room grid: mode_ 0 is the idle selection view, and modes 1 to 4 play animations over
			// the one room found while the grid is laid out.
			if( type_ == TYPE_FLOOR_EDIT )
			{
				int	height = 186;
				
				//・部屋の数が4未満の場合は高さを修正する
				if( floorTable_.Length < 4 )
				{
					// The base height fits four rows of 29 px (27 px cell plus 2 px gap); with two
					// rooms the window shrinks by 2*29 to 186 - 58 = 128.
					height -= ( 4 - floorTable_.Length )*29;
				}
				
				// The returned array is used throughout as the window's layout: [9] left edge, [7]
				// right edge, [6] content top, [8] content bottom, [10] inner width and [11] inner
				// height.
				int[]	sy = DrawWindow( g , 218 , height , LT("基地の改造") , 8 , 24 , 21 , 4 );
				int		left = sy[9] + 10;
				int		top = GetBoxHeaderY( sy[6] );
				
				Hangar		hangar = apdat_.hangar_;
				
				top = GetBoxHeaderY( sy[6] );
				
				if( mode_ == 0 )
				{
					// Only the idle view shows character 15 with a side speech bubble asking which
					// room to work on.
					apdat_.DrawResident( g , sy[9] + 8 , top + 16 , 1 , 1 , apdat_.characters_[15] );
				
					int	fx = sy[9] + 20;
					apdat_.DrawSideFukidashi( g , fx , top - 3 , sy[7] - fx );
					g.SetColor( 30 , 30 , 30 );
					g.DrawString( LT("どの部屋を工事しましょう？") , fx + 8 , top );
				}
				
				// Four rows are visible at once, so a scroll bar appears only when there are more
				// rows than that and the player is still choosing.
				if( floorTable_.Length > 4 && mode_ == 0 )
				{
					DrawScroll( g , sy , floorTable_.Length , 4 , 0 , 0x20000 );
				}
				
				int	floorWidth = 94;
				int	floorHeight = 27;
				int	padding = 2;
				// Row pitch used for the y offset of every visible row.
				int	next = floorHeight + padding;
				
				// int.MaxValue is the "no cursor" marker; the pair is set only for the selected
				// cell in mode 0, and the cursor is drawn after every mode's overlay.
				int	fwx = int.MaxValue, fwy = int.MaxValue;
				// In the animation modes this receives {x, y, w, h} of the cell whose HangarFloor
				// is the same object as floor_; modes 1 to 4 read it below without a null check,
				// so floor_ must be one of the visible cells.
				int[]	floor = null;
				
				// 50 percent gives the 0.5 scale pushed before the room sprites in modes 4 and 3.
				int		zoom = 50; //ズーム比率
				
				top = sy[6] + 6;
				int		gy = 0;
				// Only rows scrollValue_ through scrollValue_ + 3 are drawn, and gy counts visible
				// rows for the y offset; with scrollValue_ = 2, row 3 is the second visible row
				// and sits at top + 29.
				for( int yy = scrollValue_;yy < scrollValue_ + 4;yy++ )
				{
					if( yy >= floorTable_.Length )
					{
						break;
					}
					
					for( int xx = 0;xx < floorTable_[yy].Length;xx++ )
					{
						HangarFloor		floor2 = floorTable_[yy][xx];
						// Splits the span between the window edges into two columns for xx;
						// entries [0] and [1] give the column's left and right x.
						int[]	matrix = apdat_.GetEvenlyDivisionArea( sy[9] + 6 , sy[7] - 6 , 2 , xx , 2 );
						int	tx = matrix[0];
						int	ty = top + gy*next;
						int	tw = matrix[1] - matrix[0];
						int	th = floorHeight;
						bool	flag = false;
						
						// The highlight is 1 px larger than the cell on every side, and the cursor
						// goes 5 px left of it at the cell's vertical middle.
						if( mode_ == 0 && select_ == yy && select2_ == xx )
						{
							g.SetColor( AppData.COLOR_SELECT_BG );
							g.FillRect( tx - 1 , ty - 1 , tw + 2 , th + 2 );
						
							fwx = tx - 5;
							fwy = ty + th/2;
							
							flag = true;
						}
					
						if( mode_ == 0 )
						{
							// The touch is registered before the null check, so empty slots can
							// still be touched. The id combines 0x100000 with row and column
							// joined as signed bytes.
							surface.GameView.AddTouch( g , 13 , tx - 1 , ty - 1 , tw + 2 , th + 2 , ( int )( 0x100000 | BitUtil.Join( ( sbyte )yy , ( sbyte )xx ) ) , TouchOption.Create().Margin( 0 , 0 , 0 , 0 ) );
						}
						
						// A null slot gets no image, label or border.
						if( floor2 == null )
						{
							continue;
						}
						
						if( mode_ != 0 )
						{
							if( floor_ == floor2 )
							{
								floor = new int[]{ tx , ty , tw , th };
							}
						}
						
						int	fx2 = tx + tw/2;
						int	fy2 = ty + th + 2;
						
						g.SetClip( tx , ty , tw , th );
						
						string	t = null;
	
						// floorEditImage_ is indexed by visible row, not by absolute row: with
						// scrollValue_ = 3, row 4 uses image row 1.
						int		x2 = yy - scrollValue_;
												
						if( floorEditImage_[x2][xx] != null )
						{
							// The source area is twice the nominal cell size (188 by 54) and is
							// scaled into the actual cell.
							g.DrawScaledImage( floorEditImage_[x2][xx] , tx , ty , tw , th , 0 , 0 , floorWidth*2 , floorHeight*2 );
						}
	
						// modelId_ -1 marks a slot that can be added and gets a label. A room
						// under construction (state_ 1) shows work info. Otherwise rooms of model
						// 2 or 3 with a running labo task show work info, and model 0 gets the
						// build label.
						if( floor2.modelId_ == -1 )
						{
							t = LT("増築");
						}
						else 
						if( floor2.state_ == 1 )
						{
							apdat_.DrawWorkInfo( g , tx + tw/2 - 10 , ty + th - 8 , floor2 , 66 );
						}
						else
						{
							if( floor2.modelId_ == 3 && floor2.laboTask_.type_ != -1 )
							{
								apdat_.DrawWorkInfo( g , tx + tw/2 , ty + th - 3 , floor2 , 66 );
							}
							if( floor2.modelId_ == 2 && floor2.laboTask_.type_ != -1 )
							{
								apdat_.DrawWorkInfo( g , tx + tw/2 , ty + th - 3 , floor2 , 66 );
							}
	
							if( floor2.modelId_ == 0 )
							{
								t = LT("建設");
							}
						}
						
						// Labels appear only in the idle view, over a band drawn in a special
						// render mode that is reset right after the fill.
						if( t != null && mode_ == 0 )
						{
							int	fy = ty + th/2 - 6;
							
							g.SetRenderMode( 1 , 128 , 128 );
							if( flag )
							{
								g.SetColor( AppData.COLOR_SELECT_BG );
							}
							else
							{
								g.SetColor( 0 , 0 , 0 );
							}
							g.FillRect( tx + 1 , fy - 1 , tw - 2 , 14 );
							g.SetRenderMode();
							
							int		sw = g.GetFont().StringWidth( t );
							
							// An addable slot reserves 20 px for a resident figure before the
							// text. With text 40 px wide and a 100 px cell, sw becomes 60, tx2 =
							// tx + 50 - 30 = tx + 20, the figure sits at tx + 30 and the text
							// starts at tx + 40.
							if( floor2.modelId_ == -1 )
							{
								sw += 20;
							}
							
							int		tx2 = tx + tw/2 - sw/2;
							
							if( floor2.modelId_ == -1 )
							{
								apdat_.DrawResident( g , tx2 + 10 , fy + 12 , 1 , 0 , apdat_.characters_[15] );
								
								tx2 += 20;
							}
							
							if( flag )
							{
								g.SetColor( AppData.COLOR_SELECT_TEXT );
							}
							else
							{
								g.SetColor( 255 , 255 , 255 );
							}
							
							
							g.DrawString( t , tx2 , fy );
						
							// When item 126 is in stock, its icon marks the addable slot at the
							// cell's left.
							if( floor2.modelId_ == -1 && apdat_.itemData_[ 126 ].GetStock() > 0 )
							{
								apdat_.DrawIcon( g , tx + 8 , fy - 1 , apdat_.itemData_[ 126 ] , false );
							}
						}
						
						// The clip is cleared first so the border is drawn on the cell edge
						// without being cut.
						g.ClearClip();
						
						g.SetColor( 0 , 0 , 0 );
						g.DrawRect2( tx , ty , tw , th );
					}
	
					gy++;
				}
				
				// Mode 1: for 5 frames, index 48 frame 0 is shown. After that, index 49 plays and
				// holds on its last frame. From frame_ 35, effect 131 plays at half speed until
				// its frames run out, and the bubble starts. At frame_ 41, framex is 36 and the
				// effect shows frame (36 - 30) / 2 = 3.
				if( mode_ == 1 )
				{
					int[]	matrix = floor;
					
					int		seb = AppData.FUKIDASHI_KANRYOU;
					
					int		sx = matrix[0] + matrix[2]/2 + 17;
					int		sy2 = matrix[1] + matrix[3] - 5;
					
					// The bubble's local frame is frame_ minus this value, so it starts at 0 on
					// the first frame it is drawn.
					const int	count = 35;
					
					if( frame_ < 5 )
					{
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 48 , 0 );
					}
					else
					{
						int	framex = (frame_ - 5);
						
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 49 , AppData.ClampMax( framex , apdat_.resGame_.seb[ 49 ].GetMaxFrame() - 1 ) );
						
						int		framex2 = framex - 30;
						if( 0 <= framex2 )
						{
							framex2 /= 2;
							
							if( framex2 < apdat_.resEffect_.seb[ 131 ].GetMaxFrame() )
							{
								apdat_.resEffect_.DrawSeb( g , matrix[0] + matrix[2]/2 , matrix[1] + matrix[3] - 7 , 131 , framex2 );
							}
						}
						
						if( frame_ >= 35 )
						{
							apdat_.DrawFukidashi( g , sx , sy2 - 30 , seb , frame_ - count );
						}
					}
			
					// Every animation mode registers this single-argument touch, so input during
					// an animation takes the same path.
					surface.GameView.AddTouch( 2 );
				}
				
				if( mode_ == 4 )
				{
					int[]	matrix = floor;
					int		sx = matrix[0] + matrix[2]/2;
					int		sy2 = matrix[1] + matrix[3] + 2;

					//フロア描画
					g.SetClip( matrix[0]+1 , matrix[1]+1 , matrix[2]-2 , matrix[3]-2 );

					int		fy = matrix[3] - 2;
					// h grows from 0 toward fy as frame_ advances. The clip below keeps its bottom
					// on the cell's inner bottom and moves its top down by fy - h, so the room
					// appears from the bottom up. When h equals fy, the clip is the whole inner
					// cell.
					int		h = Graph.Easing( 0 , fy , 8 , frame_ , 80 );
					
					g.SetClip( matrix[0]+1 , matrix[1]+1 + (fy-h) , matrix[2]-2 , h );
					
					Matrix	m = new Matrix();
					m.SetScale( zoom/100.0f , zoom/100.0f , 0 , 0 );
					// The scale is pushed only for this one sprite and popped right after, so
					// later drawing is unscaled.
					g.PushMatrix( m );
					
					apdat_.resHangar_.DrawSeb( g , sx , sy2 - 1 , 46 , 0 );
					
					g.PopMatrix();

					g.ClearClip();

					// The bubble shows from frame_ 7 through 27.
					if( 7 <= frame_ && frame_ <= 7 + 20 )
					{
						//・工事を頑張る君吹き出しを描く
						int		x = frame_ - 7;
						
						int		yy = sy2 - 25;
						
						if( x < 4*4 ) //全身が見える前
						{
							// For the first 16 bubble frames the bubble bobs 1 px, switching every
							// 4 frames; at x = 5 it is raised by (5/4)%2 = 1.
							yy -= ( x/4 ) % 2;
						}
						
						apdat_.DrawFukidashi( g , sx , yy , AppData.FUKIDASHI_GANBARUZO , frame_ - 10 );
					}
				
					surface.GameView.AddTouch( 2 );
				}
				
				if( mode_ == 2 )
				{
					int[]	matrix = floor;
					int		sx = matrix[0] + matrix[2]/2 + 17;
					int		sy2 = matrix[1] + matrix[3] - 5;

					// Mode 2: over 10 frames, index 48 eases in from 20 px right while cycling
					// four frames. It stands still for frames 10 to 14. For frames 15 to 44 index
					// 46 plays, held on its last frame. After that nothing is drawn.
					if( frame_ < 10 )
					{
						apdat_.resGame_.DrawSeb( g , sx + ( int )Graph.Easing( 20 , 0 , 10 , frame_ , 0 ) , sy2 , 48 , ( frame_/4 ) % 4 );
					}
					else
					if( frame_ < 15 )
					{
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 48 , 0 );
					}
					else
					{
						int	f2 = frame_ - 15;
						if( f2 < 30 )
						{
							int	f3 = AppData.ClampMax( f2 , apdat_.resGame_.seb[ 46 ].GetMaxFrame() - 1 );
							apdat_.resGame_.DrawSeb( g , sx , sy2 , 46 , f3 );
						}
					}
			
					surface.GameView.AddTouch( 2 );
				}
				
				if( mode_ == 3 )
				{
					int[]	matrix = floor;
					// The height of frame 1's bounding rect is the step for stacking that frame
					// upward from sy2 until it reaches the cell top.
					int		offset = apdat_.resGame_.seb[ 59 ].GetBoundingRect( 1 )[3];
					int	centerX = matrix[0] + matrix[2]/2;
					// As read here, list5_ holds the phase in [0], the bubble frame in [1], a
					// vertical offset in [2] and the frame of index 58 in [3].
					int	y = matrix[1] + matrix[3] + list5_[ 2 ];
					
					int	sx = centerX;
					int	sy2 = y - 15;
					
					g.SetClip( matrix[0]+1 , matrix[1]+1 , matrix[2]-2 , matrix[3]-2 );
					
					// In phase 0 only the stacked frames and index 57 are drawn. Later phases
					// first draw the room image of floorData_[0] at half scale, then index 58, the
					// stacked frames and a base frame.
					if( list5_[0] == 0 )
					{
						for( int yy = sy2;yy >= matrix[1];yy-=offset )
						{
							apdat_.resGame_.DrawSeb( g , sx , yy , 59 , 1 );
						}
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 57 );
						
						g.ClearClip();
					}
					else
					{
						data.FloorData	floorData = apdat_.floorData_[ 0 ];
						g.SetClip( matrix[0]+1 , matrix[1]+1 , matrix[2]-2 , matrix[3]-2 );
					
						int	imgId = floorData.seb_;
					
						Matrix m = new Matrix();
						m.SetScale( zoom/100.0f , zoom/100.0f , 0 , 0 );
						g.PushMatrix( m );
					
						apdat_.resHangar_.DrawSeb( g , centerX , y + 1 , imgId , 0 );
					
						g.PopMatrix();
					
						
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 58 , list5_[3] );
						
						for( int yy = sy2;yy >= matrix[1];yy-=offset )
						{
							// Bounds [7] and [5] are used as the frame's y offset and height.
							// Copies lying wholly below the cell bottom or above its top are
							// skipped.
							int[]	bounds = apdat_.resGame_.seb[ 59 ].GetSprite( 1 , 0 );
							if( yy + bounds[7] > matrix[1] + matrix[3] )
							{
								continue;
							}
							if( yy + bounds[7] + bounds[5] < matrix[1] )
							{
								continue;
							}
							
							apdat_.resGame_.DrawSeb( g , sx , yy , 59 , 1 );
						}
						apdat_.resGame_.DrawSeb( g , sx , sy2 , 59 , 0 );
						
						g.ClearClip();
					}
					
					// Phase 3 adds the completion bubble, timed by list5_[1].
					if( list5_[0] == 3 )
					{
						apdat_.DrawFukidashi( g , sx + 14 , sy2 - 12 , AppData.FUKIDASHI_KANRYOU , list5_[1] );
					}
					
					surface.GameView.AddTouch( 2 );
				}
				
				// Drawn after all overlays so the cursor stays on top.
				if( fwx != int.MaxValue )
				{
					apdat_.resCom_.DrawSeb( g , fwx , fwy , 2 );
				}

				top = GetBoxFooterY( sy[8] );

				if( mode_ == 0 )
				{
					// Read without a null check, so in mode 0 the selection must point at a
					// non-null cell.
					HangarFloor	floor2 = floorTable_[ select_ ][ select2_ ];
				
					//・増築出来る場合
					if( floor2.modelId_ == -1 )
					{
						g.SetColor( 60 , 100 , 200 );
						g.DrawString( LT("部屋を増やします") , sy[9] , top );
						
						//・増設チケットで増築できる場合
						if( apdat_.itemData_[ 126 ].GetStock() > 0 )
						{
							// With item 126 in stock its icon and count replace the cost,
							// right-aligned at the window's right edge.
							apdat_.DrawIcon( g , sy[7] - 40 , top - 1 , apdat_.itemData_[ 126 ] , false );
							g.DrawString( LT("<0>枚",apdat_.itemData_[ 126 ].GetStock()) , sy[7] , top , 4 );
						}
						//・資金で増築
						else
						{
							// The coin icon is placed by measuring the cost text so it sits just
							// left of the right-aligned amount, and the amount turns red when
							// CheckMoney fails.
							long	cost = hangar.GetExpandCost();
							
							string	t = YEN( cost );
							int		sw = g.GetFont().StringWidth( t );
							
							apdat_.resCom_.DrawSebAnchor( g , sy[7] - sw - 6 , top - 1 , 100 , 0 , 4 );
				
							g.SetColor( 30 , 30 , 30 );
							
							if( !apdat_.CheckMoney( cost ) )
							{
								g.SetColor( 255 , 0 , 0 );
							}
							
							g.DrawString( YEN( cost ) , sy[7] , top , 4 );
						}
					}
					else
					if( floor2.modelId_ == 0 )
					{
						//・フロア未建設の場合
					
						g.SetColor( 60 , 100 , 200 );
						g.DrawString( LT( "タッチで作成出来ます" ) , 120 , top , 2 );
					}
					else
					{
						//・設置済みフロアの場合
					
						g.SetColor( 60 , 100 , 200 );
						g.DrawString( LT( "タッチで詳細を見ます" ) , 120 , top , 2 );
					}
				}
			}
			//■基地　部屋情報描画
			//-----------------------------
			else
			if( type_ == TYPE_FLOOR_INFO || type_ == TYPE_FLOOR_BUILD )
			{
				string	title = string.Empty;
				
				if( type_ == TYPE_FLOOR_INFO )
				{
					title = LT("部屋の情報");
				}

				if( type_ == TYPE_FLOOR_BUILD )
				{
					title = LT("部屋の撤去");
				}

				int[]	matrix = null;
				
				// The paged window overload is used only when ary1_ is set for the info screen,
				// with one page per entry.
				if( type_ == TYPE_FLOOR_INFO && ary1_ != null )
				{
					matrix = DrawWindow( g , 218 , 186 , title , 8 , 24 , 21 , 4 , page_ , ary1_.Size() );
				}
				else
				{
					matrix = DrawWindow( g , 218 , 186 , title , 8 , 24 , 21 , 4 );
				}
				
				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				top = GetBoxHeaderY( matrix[6] );
				g.SetColor( 30 , 30 , 30 );
				g.DrawString( floor_.GetName() , 120 , top , 2 );
				
				top = matrix[6] + 5;
				int		floor_x = matrix[9] + 10;
				int		floor_y = matrix[6] + 10;
				int		floor_width = matrix[10] - 20;
				int		floor_height = 53;
				
				// A finished model 5 room gets a 70 px view instead of 53, and it has no info
				// block below.
				if( floor_.state_ == 0 && floor_.modelId_ == 5 )
				{
					floor_height += 17;
				}
				
				bool cangameview = false;
				
				// A DataPack is built only for a finished model 1 room whose first plane slot
				// holds a plane, and it is handed to DrawFloorView.
				if( floor_.state_ == 0 && floor_.modelId_ == 1 && floor_.planes_[0] != null )
				{
					cangameview = true;
				}
				
				game.DataPack	pack = null;
				
				if( cangameview )
				{
					pack = new game.DataPack( floor_.planes_[0] );
				}
				int[]	sy = null;
				
				if( pack != null )
				{
					sy = DrawFloorView( g , floor_x , floor_y , floor_width , floor_height , floor_ , pack );
				}
				else
				{
					// Either overload returns a point whose [0] and [1] are used as the anchor for
					// the worker figures.
					sy = DrawFloorView( g , floor_x , floor_y , floor_width , floor_height , floor_ );
				}
				
				g.SetClip( floor_x , floor_y , floor_width , floor_height );
				
				int		px = sy[0] + 45;
				int		py = sy[1] - 2;
				
				if( floor_.state_ == 1 )
				{
					//建築中
				}
				else
				if( floor_.modelId_ == 2 )
				{
					// The worker's position comes from the task-dependent offset: x adds a[0], and
					// y adds a[1] and subtracts a[2].
					int[]	a = floor_.GetWorkerOffset( floor_.laboTask_.type_ );
					
					px = sy[0] + a[0];
					py = sy[1] + a[1] - a[2];
					
					if( floor_.laboTask_.type_ == -1 )
					{
						if( type_ == TYPE_FLOOR_INFO )
						{
							// The idle worker on the info screen is drawn at the view anchor's x,
							// not px; the frame alternates every 10 loop ticks.
							apdat_.resHangar_.DrawSeb( g , sy[0] , py , 10 , loopCounter_/10 % 2 );
							
							string	t = LT("何をしますか？");
							
							int		w = g.GetFont().StringWidth( t ) + 8;
							
							// The bubble is text width plus 8 and centered in the view; with a 180
							// px view and w = 100, it spans floor_x + 40 to floor_x + 140.
							apdat_.DrawVariableFukidashi( g , px , py - 28 , floor_x + ( floor_width - w )/2 , floor_x + floor_width - ( floor_width - w )/2 ,  t );
						}
						else
						{
							apdat_.resHangar_.DrawSeb( g , px , py , 10 , loopCounter_/10 % 2 );
						}
					}
					else
					{
						apdat_.resHangar_.DrawSeb( g , px , py , 12 , loopCounter_/10 % 2 );
						apdat_.DrawFukidashi( g , px , py - 32 , AppData.FUKIDASHI_WORKING , 0 );
					}
				}
				else
				if( floor_.modelId_ == 3 )
				{
					int[]	a = floor_.GetWorkerOffset( floor_.laboTask_.type_ );
					
					px = sy[0] + a[0];
					py = sy[1] + a[1] - a[2];
					
					if( floor_.laboTask_.type_ == -1 )
					{
						if( type_ == TYPE_FLOOR_INFO )
						{
							apdat_.DrawResident( g , px , py , 0 , loopCounter_/10 % 2 , apdat_.characters_[7] );

							string	t = LT("何をするのじゃ？");

							int		w = g.GetFont().StringWidth( t ) + 8;
							
							apdat_.DrawVariableFukidashi( g , px , py - 28 , floor_x + ( floor_width - w )/2 , floor_x + floor_width - ( floor_width - w )/2 ,  t );
						}
						else
						{
							apdat_.DrawResident( g , px , py , 0 , loopCounter_/10 % 2 , apdat_.characters_[7] );
						}
					}
				}
				
				g.ClearClip();
			
			
				// The info block starts 10 px under the view, is 20 px tall, and its text top is 6
				// px above the block's middle.
				int		floor_y2 = floor_y + floor_height + 10;
				int		block_x = floor_x;
				int		block_y = floor_y2;
				int		block_width = floor_width;
				int		block_height = 20;
				
				int		top2 = block_y + block_height/2 - 6;
			
				LaboTask	laboTask = floor_.laboTask_;
				
				if( floor_.state_ == 1 )
				{
					// A 46 px label column: labels center at block_x + 23, and values start 4 px
					// right of the divider.
					int		left3 = block_x + 36 + 10;
					int		center3 = block_x + ( left3 - block_x )/2;
					int		right3 = left3 + 4;
					g.SetColor( AppData.COLOR_LINE );
					g.DrawRect2( block_x , block_y , block_width , block_height );
						
					g.DrawLine( left3 , block_y , left3 , block_y + block_height - 1 , 1 );
					
					g.SetColor( 60 , 100 , 200 );
					g.DrawString( LT("建築中") , center3 , top2 , 2 );
					
					g.SetColor( 30 , 30 , 30 );

					// Remaining time is the build length minus the time passed since
					// buildTimeBegin_.
					g.DrawString( AppData.GetTimeText( ( floor_.buildTimeLength_ - ( AppData.GetTimeMillis() - floor_.buildTimeBegin_ ) ) ) , right3 , top2 );
				}
				else
				if( laboTask != null && laboTask.type_ == -1 && type_ == TYPE_FLOOR_INFO )
				{
					int		fwx = int.MaxValue;
					int		fwy = int.MaxValue;
					
					int		height = 19;
					
					int	menuLeft = matrix[9] + 10;
					int	area_width = matrix[7] - 10;
					
					for( int i = 0;i < qlist1_.Length;i++ )
					{
						int	id = qlist1_[ i ][ 0 ];
						int input = qlist1_[ i ][ 1 ];
						int[]	config = apdat_.GetEvenlyDivisionArea( menuLeft , area_width , 0 , i , qlist1_.Length );
						
						if( i != 0 )
						{
							// Buttons after the first move 1 px left so neighboring borders
							// overlap, and their center is recomputed from the new edges.
							config[0] --;
							config[2] = config[0] + ( config[1] - config[0] )/2;
						}
						
						int		sy2 = top2 - 4;
						int		sh = height + 1;
						
						g.SetColor( AppData.COLOR_LINE );
						g.DrawRect2( config[0] , sy2 , config[1] - config[0] , sh );
						
						bool	flag = select_ == i;

						if( flag )
						{
							g.SetColor( AppData.COLOR_SELECT_BG );
							g.FillRect( config[0] + 1 , sy2 + 1 , config[1] - config[0] - 2 , sh - 2 );
							
							fwx = config[0] - 3;
							fwy = top2 + 6;
						}

						// The touch id carries the button index under 0x20000.
						surface.GameView.AddTouch( g , 3 , config[0] + 1 , sy2 + 1 , config[1] - config[0] - 2 , sh - 2 , 0x20000 | i );
						
						string	t = string.Empty;
						
						if( id != -1 )
						{
							t = LABOMENUTEXT[ id ][ 0 ];
						}
						
						g.SetColor( 30 , 30 , 30 );
						
						if( input == 0 )
						{
							g.SetColor( 128 , 128 , 128 );
						}
						else
						if( flag )
						{
							g.SetColor( AppData.COLOR_SELECT_TEXT );
						}
						
						g.DrawString( t , config[2] , top2 , 2 );					
					}

					if( fwx != int.MaxValue )
					{
						apdat_.resCom_.DrawSeb( g , fwx , fwy , 2 );
					}
				}
				else
				{
					// Model 5 rooms draw no info block.
					if( floor_.modelId_ != 5 )
					{					
						int		left3 = block_x + 36 + 10;
						int		center3 = block_x + ( left3 - block_x )/2;
						int		right3 = left3 + 4;
					
						g.SetColor( AppData.COLOR_LINE );
						g.DrawRect2( block_x , block_y , block_width , block_height );
						
						g.DrawLine( left3 , block_y , left3 , block_y + block_height - 1 , 1 );
					
						g.SetColor( 60 , 100 , 200 );
						if( floor_.modelId_ == 1 )
						{
							g.DrawString( LT("機体") , center3 , top2 , 2 );
							g.SetColor( 30 , 30 , 30 );
							if( floor_.planes_[ 0 ] == null )
							{
								g.DrawString( "--------" , right3 , top2 );
							}
							else
							{
								game.Airplane	plane = floor_.planes_[ 0 ];
							
								apdat_.resCom_.DrawSeb( g , right3 , top2 - 1 , 117 , plane.GetPlaneType() );
								g.DrawText( plane.GetName() , right3 + 20 , top2 , 95 , 0 );
							}
						}
						if( floor_.modelId_ == 2 )
						{
							if( laboTask.type_ == -1 )
							{
								g.DrawString( LT("作業") , center3 , top2 , 2 );
								g.SetColor( 30 , 30 , 30 );
								g.DrawString( "--------" , right3 , top2 );
							}
							else
							if( laboTask.type_ == 1 || laboTask.type_ == 2 )
							{
								game.Airplane	plane = laboTask.target_.GetPlane();
								if( laboTask.type_ == 1 )
								{
									// These labels are width-limited to the label column.
									g.DrawText( LT("ｶｽﾀﾏｲｽﾞ中") , block_x + 1 , top2 , (left3 - block_x) - 2 , 2 );
								}
								else
								if( laboTask.type_ == 2 )
								{
									g.DrawText( LT("修理中") , block_x + 1 , top2 , (left3 - block_x) - 2 , 2 );
								}
							
								apdat_.resCom_.DrawSeb( g , right3 , top2 - 1 , 117 , plane.GetPlaneType() );
								g.SetColor( 30 , 30 , 30 );
								g.DrawText( plane.GetName() , right3 + 20 , top2 , 95 , 0 );
							}
							else
							if( laboTask.type_ == 0 )
							{
								game.Parts	parts = laboTask.target_.GetParts();
								g.DrawString( LT("改良中") , center3 , top2 , 2 );
								apdat_.DrawIcon( g , right3 , top2 - 2 , parts , true , true , true , true , null );
								g.SetColor( 30 , 30 , 30 );
								g.DrawString( parts.GetName() , right3 + 20 , top2 );
							}
						}
						if( floor_.modelId_ == 3 )
						{
							if( laboTask.type_ == -1 )
							{
								g.DrawString( LT("作業") , center3 , top2 , 2 );
								g.SetColor( 30 , 30 , 30 );
								g.DrawString( "--------" , right3 , top2 );
							}
							else
							if( laboTask.type_ == 3 )
							{
								g.DrawString( LT("解析中") , center3 , top2 , 2 );

								// Each analysis result gets a frame and its item's icon, 17 px
								// apart.
								for( int i = 0;i < laboTask.analyzeResult_.Length;i++ )
								{
									int	sin = laboTask.analyzeResult_[ i ][ 0 ];

									apdat_.resCom_.DrawSeb( g , right3 + i*17 , top2 - 1 , 104 , 1 );
						
									apdat_.resCom_.DrawSeb( g , right3 + i*17 , top2 - 1 , 9 , apdat_.itemData_[sin].icon_ );
								}
							}
							else
							if( laboTask.type_ == 4 )
							{
								g.DrawString( LT("進化中") , center3 , top2 , 2 );
								
								game.DataPack	dp = laboTask.target_;
								data.TechnologyData	td = dp.GetTechnology();
								apdat_.DrawIcon( g , right3 , top2 - 3 , td.icon_ , false );
								g.SetColor( 30 , 30 , 30 );
								g.DrawString( td.name_ , right3 + 29 , top2 );
							}
						}
						if( floor_.modelId_ == 4 )
						{
							g.DrawString( LT("持ち物") , center3 , top2 , 2 );
							g.SetColor( 30 , 30 , 30 );
							g.DrawString( LT("<0> / <1>個",apdat_.GetStoreItemNum()+"\t"+apdat_.GetStoreItemMax()) , right3 , top2 );
						}
						if( floor_.modelId_ == 6 || floor_.modelId_ == 7 )
						{
							g.DrawString( LT("果実") , center3 , top2 , 2 );
							
							if( floor_.param_[ 0 ] != -1 )
							{
								int		seb = -1;
							
								if( floor_.modelId_ == 6 )
								{
									seb = 42;
								}
								if( floor_.modelId_ == 7 )
								{
									seb = 45;
								}
								
								// Entry [2] of the fruit frame's bounding rect moves the status
								// text right by that amount plus 5 px.
								int		height = apdat_.resHangar_.seb[seb].GetBoundingRect( floor_.param_[ 0 ] )[2];
					
								apdat_.resHangar_.DrawSebAnchor( g , right3 , top2 + 6 , seb , floor_.param_[ 0 ] , 33 );
								
								right3 += height + 5;
							}
							
							g.SetColor( 30 , 30 , 30 );
							
							// The ripeness levels: -1 means no fruit, 0 and 1 unripe, 2 fully
							// ripe, 3 overripe.
							if( floor_.param_[ 0 ] == -1 )
							{
								g.DrawString( "--------" , right3 , top2 );
							}
							else
							if( floor_.param_[ 0 ] == 0 )
							{
								g.DrawString( LT("未熟") , right3 , top2 );
							}
							else
							if( floor_.param_[ 0 ] == 1 )
							{
								g.DrawString( LT("未熟") , right3 , top2 );
							}
							else
							if( floor_.param_[ 0 ] == 2 )
							{
								g.DrawString( LT("完熟!!") , right3 , top2 );
							}
							else
							if( floor_.param_[ 0 ] == 3 )
							{
								g.DrawString( LT("熟しすぎ") , right3 , top2 );
							}
						}
					}
				}
				
				// The room's explanation sits 20 px above the content bottom.
				floor_y2 = matrix[8] - 20;
				g.SetColor( 128 , 128 , 128 );
				g.DrawString2( floor_.GetData().explain_ , 120 , floor_y2 , 2 );
				
				top = GetBoxFooterY( matrix[8] );
				
				int		btnWidth;
			
				if( type_ == TYPE_FLOOR_INFO )
				{
					// Footer: a building room offers a medal speed-up. A running task offers
					// speed-up and cancel. An idle task shows the chosen menu entry's description.
					// Other rooms show a hint or a command for their model.
					if( floor_.state_ == 1 )
					{
						g.SetColor( 0 , 0 , 0 );
						int[]	matrix2 = DrawCommand( g , LT("ﾒﾀﾞﾙを使ってｽﾋﾟｰﾄﾞｱｯﾌﾟ") , 120 , top , 2 , true , 10 , true );
						surface.GameView.AddTouch( g , 2 , matrix2[0] , matrix2[1] , matrix2[2] , matrix2[3] );
					}
					else
					if( laboTask != null )
					{
						if( laboTask.type_ == -1 )
						{
							// Holds the menu id of the selected entry.
							btnWidth = qlist1_[ select_ ][ 0 ];
	
							if( btnWidth != -1 )
							{
								g.SetColor( 60 , 100 , 200 );
								g.DrawString( LABOMENUTEXT[ btnWidth ][ 1 ] , 120 , top , 2 );
							}
						}
						else
						{
							for( int i = 0;i < 2;i++ )
							{
								// The two commands split the window width in half; select2_ marks
								// the chosen one, and their touch ids carry the index under
								// 0xC0000.
								int[]	matrix2 = apdat_.GetEvenlyDivisionArea( matrix[9] , matrix[7] , 0 , i , 2 );
							
								int[]	s = null;
								
								if( i == 0 )
								{
									g.SetColor( 0 , 0 , 0 );
									s = DrawCommand( g , LT("<pic=medal>ｽﾋﾟｰﾄﾞｱｯﾌﾟ") , matrix2[2] , top , 2 , select2_ == i , 5 , select2_ == i );
								}
								else
								{
									g.SetColor( 255 , 0 , 0 );
									s = DrawCommand( g , LT("作業を中止する") , matrix2[2] , top , 2 , select2_ == i , 5 , select2_ == i , Graphics.GetColorOfRGB( 255 , 0 , 0 ) );
								}
								surface.GameView.AddTouch( g , 2 , s[0] , s[1] , s[2] , s[3] , 0xC0000 | i );
							}
						}
					}
					else
					{					
						if( floor_.modelId_ == 1 )
						{
							if( floor_.planes_[ 0 ] != null )
							{
								g.SetColor( 0 , 0 , 0 );
								int[]	matrix2 = DrawCommand( g , LT("機体の情報を見る") , 120 , top , 2 , true , 10 , true );
								surface.GameView.AddTouch( g , 2 , matrix2[0] , matrix2[1] , matrix2[2] , matrix2[3] );
							}
							else
							{
								g.SetColor( 60 , 100 , 200 );
								g.DrawString( LT("この格納庫は空いてます") , 120 , top , 2 );
							}
						}
						if( floor_.modelId_ == 4 )
						{
							g.SetColor( 0 , 0 , 0 );
							int[]	matrix2 = DrawCommand( g , LT("持ち物を見る") , 120 , top , 2 , true , 10 , true );
							surface.GameView.AddTouch( g , 2 , matrix2[0] , matrix2[1] , matrix2[2] , matrix2[3] );
						}
						if( floor_.modelId_ == 6 || floor_.modelId_ == 7 )
						{
							g.SetColor( 60 , 100 , 200 );
							if( floor_.param_[ 0 ] == -1 )
							{
								g.DrawString( LT("時間経過で果実ができます") , 120 , top , 2 );
							}
							else
							{
								g.DrawString( LT("果実を選択すると収穫出来ます") , 120 , top , 2 );
							}
						}
						if( floor_.modelId_ == 0 )
						{
							g.SetColor( 60 , 100 , 200 );
							// When this flag check passes, the hint names character 15 as the one
							// to talk to.
							if( apdat_.Check( 0x1000000L ) )
							{
								g.DrawString( LT("<0>に話し掛けて建設出来ます" , apdat_.characters_[15].name_ ) , 120 , top , 2 );
							}
							else
							{
								g.DrawString( LT("ゲームを進めると建設出来ます") , 120 , top , 2 );
							}
						}
					}
				}
				else
				if( type_ == TYPE_FLOOR_BUILD )
				{
					g.SetColor( 0 , 0 , 0 );
					int[]	matrix2 = DrawCommand( g , LT("部屋を撤去する") , 120 , top , 2 , true , 10 , true , Graphics.GetColorOfRGB( 255 , 0 , 0 ) );
					surface.GameView.AddTouch( g , 2 , matrix2[0] , matrix2[1] , matrix2[2] , matrix2[3] );
				}
			}
			else
			if( type_ == TYPE_CREATE_FLOOR_SELECT )
			{
				// One buildable room per page; list1_ maps the page to an index in floorData_.
				int[]	matrix = DrawWindow( g , 218 , 186 , LT("どの部屋を建設しますか？") , 8 , 24 , 21 , 4 , page_ , list1_.Length );

				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				int		top2;
				
				data.FloorData	floor = apdat_.floorData_[ list1_[ page_ ] ];
				
				top = GetBoxHeaderY( matrix[6] );
				g.SetColor( 30 , 30 , 30 );
				g.DrawString( floor.name_ , 120 , top , 2 );
				
				top = matrix[6] + 5;
				int		floor_x = matrix[9] + 10;
				int		floor_y = matrix[6] + 10;
				int		floor_width = matrix[10] - 20;
				int		floor_height = 60;
				
				g.SetColor( 0 , 0 , 0 );
				g.DrawRect2( floor_x - 1 , floor_y - 1 , floor_width+2 , floor_height+2 );
				
				int		frame = 0;
				
				// Room id 5 animates through frames 0 to 3, one step every 2 loop ticks.
				if( floor.id_ == 5 )
				{
					frame = ( loopCounter_ / 2 ) % 4;
				}
				
				//・数字画像が重なるのでクリッピング追加
				g.SetClip( floor_x , floor_y , floor_width , floor_height );
				
				// Both layers are anchored at the bottom center: index 37 at frame floor_.xi_
				// behind, then the room's own image.
				apdat_.resHangar_.DrawSeb( g , floor_x + floor_width/2 , floor_y + floor_height , 37 , floor_.xi_ );
				apdat_.resHangar_.DrawSeb( g , floor_x + floor_width/2 , floor_y + floor_height , floor.seb_ , frame );

				g.ClearClip();
				
				if( floor.new_ )
				{
					// Showing a new room marks it as read as a side effect of drawing.
					floor.read_ = true;
					
					apdat_.DrawNew( g , floor_x + 2 , floor_y + 2 );
				}
				
				if( floor.IsUnique() )
				{
					// Unique rooms show how many the player has.
					apdat_.DrawNumImage( g , 35 , "=" , floor.haveNum_ , string.Empty , ( float )( floor_x + floor_width - 5 ) , ( float )( floor_y + 2 ) , 2.0f , 4 );
				}

				top2 = floor_y + floor_height + 6;
			
				g.SetColor( 60 , 100 , 200 );
				g.DrawString( LT("工期") , 115 , top2 , 4 );
				
				//・工期表示
				long	time = floor.GetBuildTimeLength( 0 );
				g.SetColor( 30 , 30 , 30 );
				g.DrawString( AppData.GetTimeText( time ) , 125 , top2 );

				top2 += 14;
				
				//・建設費
				g.SetColor( 60 , 100 , 200 );
				g.DrawString( LT("建設費") , 115 , top2 , 4 );
				
				long	cost = floor.GetBuildCost();
				g.SetColor( 30 , 30 , 30 );
				
				if( !apdat_.CheckMoney( cost ) )
				{
					g.SetColor( 255 , 0 , 0 );
				}
				
				g.DrawString( YEN( cost ) , 125 , top2 );
				
				
				top = matrix[8] - 19;
				g.SetColor( 128 , 128 , 128 );
				g.DrawString2( floor.explain_ , 120 , top , 2 );

				
				top = GetBoxFooterY( matrix[8] );

				g.SetColor( 0 , 0 , 0 );
			
				// A unique room with none left greys the command, but its touch is still
				// registered.
				if( floor.IsUnique() && floor.haveNum_ <= 0 )
				{
					g.SetColor( 128 , 128 , 128 );
				}
			
				int[]	matrix2 = DrawCommand( g , LT("次へ") , 120 , top , 2 , true , 10 , true );
				surface.GameView.AddTouch( g , 2 , matrix2[0] , matrix2[1] , matrix2[2] , matrix2[3] );

				apdat_.DrawResident( g , matrix[9] + 15 , top + 12 , 2 , ( loopCounter_/11 ) % 2 , apdat_.characters_[15] );
			}
			else
			if( type_ == TYPE_CHOOSE_PARTS_SE || type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE )
			{
				string	title = string.Empty;
				int		count = 0;
			
				if( type_ == TYPE_CHOOSE_PARTS_SE )
				{
					title = LT("パーツ特性の選択");
					// The special-effect list comes from qlist1_, the attribute list from list1_.
					count = qlist1_.Length;
				}
				else
				{
					title = LT("兵器の属性選択");
					count = list1_.Length;
				}
			
				int		height = 155;
				if( count > 3 )
				{
					height += 19 * ( count - 3 );
				}
				
				// The window grows 2 px per entry: with 3 entries it is 142 px tall.
				int[]	matrix = DrawWindow( g , 218 , 136 + count*2 , title , 8 , 24 , 21 , 4 );

				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				top = GetBoxHeaderY( matrix[6] );
				
				data.PartsCategoryData	ct = parts_.GetCategory();
				
				int		left2;
				
				left2 = matrix[9];
				
				int		x = left2 + 1 + 18;
				int		y = top;
				g.SetColor( 30 , 150 , 80 );
				// A category tag: a green box 38 px wide from the window's left edge, with the
				// category name centered in it.
				g.FillRect( x - 18 - 1 , y - 1 , 38 , 14 );
				g.SetColor( 255 , 255 , 255 );
				g.DrawString( ct.name_ , x , y , 2 );
				
				
				left2 += 44;
					
				apdat_.DrawIcon( g , left2 , top - 2 , parts_ , true , true , true , true , null );
				
				g.SetColor( 0 , 0 , 0 );
				g.DrawString( parts_.GetName() , left2 + 20 , top );

				if(type_ == TYPE_CHOOSE_PARTS_SE && parts_.specialEffects_.Size() > 0)
				{
					// The first special effect is shown at the right; entries are {effect id,
					// value, percent flag}.
					int[]	data2 = (int[])parts_.specialEffects_.FirstElement();
					apdat_.DrawSpecialEffectIcon( g , matrix[7] - 31 , top - 2 , data2[ 0 ] , data2[ 1 ] , data2[ 2 ] == 1 );
				}
				top = matrix[6] + 12;

				int		next = 21;
				
				for( int i = 0;i < count;i++ )
				{
					bool flag = select_ == i;

					int		left3 = left + 20;
					
					if( type_ == TYPE_CHOOSE_PARTS_SE )
					{
						left3 = left + 35;
					}
					
					int		c = flag ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB( 30 , 30 , 30 );
				
					if( flag )
					{
						// left2 is moved to the row's text start only for the selected row.
						left2 = left3;
						
						g.SetColor( AppData.COLOR_SELECT_BG );
						g.FillRect( left2 - 1 , top - 2 , matrix[7] - 10 - left2 + 2 , 16 );
					}

					surface.GameView.AddTouch( g , 3 , left2 - 1 , top - 2 , matrix[7] - 10 - left2 + 2 , 16 , 0x20000 | i );
					
					if( type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE )
					{
						int		no = list1_[ i ];
						
						apdat_.DrawIcon( g , left , top - 2 , parts_.GetData() , true , no , null );
						
						g.SetColor( c );
						g.DrawString( apdat_.attributeData_[ no ].name_ , left + 20 , top );
					}
					else if( type_ == TYPE_CHOOSE_PARTS_SE)
					{
						int[]	data2 = qlist1_[ i ];
						data.SpecialEffectData	se = apdat_.specialEffectData_[ data2[ 0 ] ];
						apdat_.DrawSpecialEffectIcon( g , left , top - 2 , data2[ 0 ] , data2[ 1 ] , data2[ 2 ] == 1 );
	
						// The flag 1 adds a percent sign: {id, 15, 1} shows the name followed by
						// "+15%".
						string	v = string.Empty + data2[ 1 ];
						if( data2[ 2 ] == 1 )
						{
							v += "%";
						}
						g.SetColor( c );
						g.DrawString( se.name_ + "+" + v , left + 35 , top );
					}

					if( flag )
					{
						// The cursor frame is drawn directly from resCom_'s sprite set, 10 px left
						// of the row.
						apdat_.resCom_.seb[ 2 ].Draw( g , left - 10 , top + 6 , apdat_.resCom_.img , -1 );
					}
					
					top += next;
				}

				top = matrix[8] - 24;
				g.SetColor( AppData.COLOR_RULED_LINE );
				g.DrawLine( matrix[9] + 2 , top , matrix[7] - 3 , top , 1 );
				top += 6;
				
				g.SetColor( 30 , 30 , 30 );
								
				if( type_ == TYPE_CHOOSE_PARTS_SE )
				{
					int[]	data2 = qlist1_[ select_ ];
					data.SpecialEffectData	se = apdat_.specialEffectData_[ data2[ 0 ] ];
					
					g.DrawString2( se.explain_ , 120 , top , 2 );
				}
				else
				{
					data.AttributeData	at = apdat_.attributeData_[ list1_[ select_ ] ];
					
					g.DrawString2( at.explain_ , 120 , top , 2 );
				}
				
				top = GetBoxFooterY( matrix[8] );
				
				g.SetColor( 60 , 100 , 200 );
				g.DrawString( LT("タッチで<0>を確定させます",type_ == TYPE_CHOOSE_PARTS_ATTRIBUTE?LT("属性"):LT("特性 ")) , 120 , top , 2 );
			}
			else
			if( type_ == TYPE_PAINT_COLOR )
			{
				// qlist1_ entries are {color index, price}.
				int[]	matrix = DrawWindow( g , 206 , 152 , LT("カラーの選択") , 8 , 24 , 21 , 4 );

				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				int		left2;
				
				top = GetBoxHeaderY( matrix[6] );
				
				int		type = airplane_.GetPlaneType();
				apdat_.resCom_.DrawSeb( g , matrix[9] , top - 1 , 117 , type );
				
				g.SetColor( 30 , 30 , 30 );
				g.DrawString( LT("<0> へ",airplane_.GetName()) , matrix[9] + 20 , top );
				

				
				top = matrix[6] + 10;
				int		next = 20;
				
				for( int i = 0;i < qlist1_.Length;i++ )	
				{
					bool flag = select_ == i;
				
					int		c = flag ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB( 30 , 30 , 30 );

					if( flag )
					{
						left2 = left + 20;
						
						g.SetColor( AppData.COLOR_SELECT_BG );
						g.FillRect( left2 - 1 , top - 2 , matrix[7] - 10 - left2 + 2 , 16 );
					}

					surface.GameView.AddTouch( g , 3 , left + 20 - 1 , top - 2 , matrix[7] - 10 - ( left + 20 ) + 2 , 16 , 0x20000 | i );

					int	muki = qlist1_[ i ][ 0 ];
					
					// The plane's current color is greyed and shows no price.
					if( muki == airplane_.color_ )
					{
						c = Graphics.GetColorOfRGB( 128 , 128 , 128 );
					}

					// Swatch for the color, from index 72 at that color's frame.
					apdat_.resGame_.DrawSeb( g , left , top - 1 , 72 , muki );
					
					g.SetColor( c );
					g.DrawString( data.AirplaneData.PAINTNAMES[ muki ] , left + 20 , top );

					if( muki != airplane_.color_ )
					{
						int q = qlist1_[i][1];
						
						if( !apdat_.CheckMoney( q ) )
						{
							g.SetColor( 255 , 0 , 0 );
						}
						
						g.DrawString( YEN( q ) , matrix[7] - 10 , top , 4 );
					}

					if( flag )
					{
						apdat_.resCom_.seb[ 2 ].Draw( g , left - 10 , top + 6 , apdat_.resCom_.img , -1 );
					}
					
					top += next;
				}
				
				top = GetBoxFooterY( matrix[8] );
			
				apdat_.DrawResident( g , matrix[9] + 8 , top + 16 , 2 , 0 , apdat_.characters_[14] );
				int		fx = matrix[9] + 20;
				apdat_.DrawSideFukidashi( g , fx , top - 3 , matrix[7] - fx );
				g.SetColor( 30 , 30 , 30 );
				g.DrawString( LT("どのカラーリングにします？") , fx + 8 , top );
			}
			else
			if( type_ == TYPE_PAINT_EXEC )
			{
			
				int[]	matrix = DrawWindow( g , 188 , 166 , LT("ペイント") , 8 , 24 , 8 , 4 );

				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				int		left2;
				int		top2;
				
				top = GetBoxHeaderY( matrix[6] );

				g.SetColor( 60 , 100 , 200 );
				g.DrawString( airplane_.GetName() , 120 , top , 2 );
				
				left2 = matrix[9] + 7;
				top2 = matrix[6] + 7;
				// The view fills the inner area minus margins, and the plane stands 20 px above
				// the view bottom.
				int		width = matrix[10] - 14 - 1;
				int		height = matrix[11] - 14 - 20;
				int		bottom = top2 + height - 20;
				
				DrawAirplaneView( g , left2 , top2 , width , height , bottom , airplane_ , 100 );


				// The swatch for the color being applied, value1_, is drawn beside the plane.
				apdat_.resGame_.DrawSeb( g , left2 + width/2 + 29-7 , bottom + 8 - 14 , 72 , value1_ );

				// During mode 0 and the first 10 frames of mode 1 the painting figure cycles four
				// frames every 3 ticks, starting 2 ticks late. After that, character 14 stands in
				// its place.
				if( mode_ == 0 || ( mode_ == 1 && frame_ < 10 ) )
				{
					int		sx = left2 + width/2 + 20;
					int		sy = bottom + 10;
					
					apdat_.resGame_.DrawSeb( g , sx , sy , 50 , AppData.ClampMin( loopCounter_ - 2 , 0 ) / 3 % 4 );
				}
				else
				{
					int		sx = left2 + width/2 + 20;
					int		sy = bottom + 10;

					apdat_.DrawResident( g , sx , sy , 0 , (frame_/11) % 2 , apdat_.characters_[14] );
				}

				if( mode_ == 1 )
				{
					// The effect plays at half speed and stops after its last frame.
					int	framex = frame_/2;
					
					if( framex < apdat_.resEffect_.seb[ 131 ].GetMaxFrame() )
					{
						apdat_.resEffect_.DrawSeb( g , left2 + width/2 , bottom - 10 , 131 , framex );
					}
				}
				
				top = matrix[8] - 19;
				
				if( mode_ == 2 )
				{
					g.SetColor( 60 , 100 , 200 );
					g.DrawString( LT("ペイントが完了しました"), 120 , top , 2 );
				}
				else
				if( mode_ == 0 )
				{
					string	t = LT("塗装中");
					
					int		w2 = g.GetFont().StringWidth( t );
					
					g.SetColor( 60 , 100 , 200 );
					g.DrawString( t , 120 - w2/2 , top );
					
					t = string.Empty;
					
					// Zero to three dots, one more every 4 ticks: loopCounter_ = 9 gives 2 dots,
					// and the text is centered by measuring it first.
					for( int i = ( loopCounter_ / 4 ) % 4;i != 0;i-- )
					{
						t += ".";
					}
					g.DrawString( t , 120 + w2/2 , top );
				}
				
				surface.GameView.AddTouch( 2 );
			}
			//■弟子管理メニュー
			//-------------------------
			else
			if( type_ == TYPE_PUPIL_MANAGER )
			{
				// Pupil manager: a banner with the master figure and three pupil slots, a
				// three-row detail list, and a menu row along the bottom.
				int	MESSAGE_TOP2 = 186;
			
				int[]	matrix = DrawWindow( g , 218 , MESSAGE_TOP2 , LT("弟子の管理") , 8 , 8 , 21 , 4 );

				int		left = matrix[9] + 10;
				int		top = GetBoxHeaderY( matrix[6] );
				
				top = GetBoxHeaderY( matrix[6] );
				g.SetColor( 30 , 30 , 30 );
				
				top = matrix[6] + 5;
				int		ix = matrix[9] + 8;
				int		iy = matrix[6] + 8;
				int		iw = matrix[10] - 16;
				int		ih = 40;
				int		ft = iy + ih - 5;
				g.SetColor( 68 , 19 , 21 );
				g.DrawRect2( ix - 1 , iy - 1 , iw + 2 , ih + 2 );
				g.SetClip( ix , iy , iw , ih );
				apdat_.resGame_.DrawSeb( g , ix , iy , 62 );
				g.ClearClip();
				
				//・師匠キャラ画像
				apdat_.DrawResident( g , ix + 30 , ft , 2 , (loopCounter_/11) % 2 , chara_ );
				
				//・弟子キャラ表示
				for( int i = 0;i < 3;i++ )
				{
					int		x = 120 + i*30;
					
					// Slots past the end of pupilList_ are empty and show index 51 instead.
					data.Character	chara = i < apdat_.pupilList_.Size() ? ( data.Character )apdat_.pupilList_.ElementAt( i ) : null;
					
					if( chara != null )
					{
						apdat_.DrawHuman( g , x , ft , 3 , apdat_.GetBodyFrame( 3 , loopCounter_ ) , chara.id_ , 0 , 0 , -1 );
					}
					else
					{
						apdat_.resGame_.DrawSeb( g , x , ft , 51 );
					}
					
					// The pupil whose id equals saved int 72 gets an animated marker here and a
					// colored row below.
					if( chara != null && chara.id_ == apdat_.save_.ints[ 72 ] )
					{
						apdat_.resGame_.DrawSeb( g , x , ft+5 , 52 , loopCounter_/2%apdat_.resGame_.seb[ 52 ].GetMaxFrame() );
					}
				}
				
				iy += ih + 5;
				
				//・弟子それぞれの情報表示
				int		wakuHeight = 19;
				g.SetColor( AppData.COLOR_LINE );
				// The frame is three rows of 19 px plus 1.
				g.DrawRect2( ix - 1 , iy , iw + 2 , wakuHeight * 3 + 1 );
				
				for( int i = 0;i < 3;i++ )
				{
					data.Character	chara = i < apdat_.pupilList_.Size() ? ( data.Character )apdat_.pupilList_.ElementAt( i ) : null;
					
					if( i != 0 )
					{
						g.SetColor( AppData.COLOR_RULED_LINE );
						g.DrawLine( ix + 1 , iy , ix + iw - 2 , iy , 1 );
					}
					
					bool	flag = false;
				
					if( chara != null && chara.id_ == apdat_.save_.ints[ 72 ] )
					{
						flag = true;
					}
				
					int		x = ix + 5;
					int		y = iy + 4;
					
					if( flag )
					{
						g.SetColor( 100 , 255 , 200 );
						g.FillRect( ix + 1 , y - 2 , iw - 2 , 16 );
					}
					
					g.SetColor( 60 , 100 , 200 );
					g.DrawString( LT("No.<0>" , ( long )( i+1 ) ) , x , y );
					x += 34;
					
					if( chara != null )
					{
						apdat_.DrawHuman( g , x-1 , y + 13 , 1 , 0 , chara.id_ , 0 , 0 , -1 );
						g.SetColor( 30 , 30 , 30 );
						g.DrawText( chara.name_ , x + 10 , y , 72 , 0 );
						
						apdat_.resCom_.DrawSebAnchor( g , ix + iw - 30 , y + 4 , 10 , 0 , 4 );
						
						if( chara != null )
						{
							apdat_.DrawNumImage( g , 88 , chara.level_ , ( float )( ix + iw - 5 ) , ( float )y , 0 , 4 );
						}
					}
					else
					{
						g.SetColor( 128 , 128 , 128 );
						g.DrawString( "----------" , x + 10 , y );
					}
					
					iy += wakuHeight;
				}
				
				int		top2 = matrix[8] - 22;

				int		fwx = int.MaxValue;
				int		fwy = int.MaxValue;
				
				for( int i = 0;i < qlist1_.Length;i++ )
				{
					int	id = qlist1_[ i ][ 0 ];
					int input = qlist1_[ i ][ 1 ];
					// The menu buttons are 74 px wide and centered in equal columns; ids use
					// 0x20000 with the index, and qlist1_ entries read as {menu id, enabled}.
					int[]	config = apdat_.GetEvenlyDivisionArea( matrix[9] + 5 , matrix[7] - 5 , 0 , i , qlist1_.Length );
					
					int	sy = top2 - 4;
					int	sh = wakuHeight + 1;
					int	sw = 74;

					bool	flag = select_ == i;
					
					if( flag )
					{
						g.SetColor( AppData.COLOR_SELECT_BG );
						g.FillRect( config[2] - sw/2 , sy + 1 , sw , sh - 2 );
						
						fwx = config[2] - sw/2 - 6;
						fwy = top2 + 6;
					}

					surface.GameView.AddTouch( g , 3 , config[2] - sw/2 , sy + 1 , sw , sh - 2 , 0x20000 | i );
					
					g.SetColor( 30 , 30 , 30 );
					
					if( input == 0 )
					{
						g.SetColor( 128 , 128 , 128 );
					}
					else
					if( flag )
					{
						g.SetColor( AppData.COLOR_SELECT_TEXT );
					}
					
					g.DrawString( id != -1 ? LABOMENUTEXT[ id ][ 0 ] : string.Empty , config[2] , top2 , 2 );
				}

				if( fwx != int.MaxValue )
				{
					apdat_.resCom_.DrawSeb( g , fwx , fwy , 2 );
				}
				
				top = GetBoxFooterY( matrix[8] );

				// select_ must index qlist1_ here; a menu id of -1 shows no description.
				int		metaId = qlist1_[ select_ ][ 0 ];
				
				if( metaId != -1 )
				{
					g.SetColor( 60 , 100 , 200 );
					g.DrawString( LABOMENUTEXT[ metaId ][ 1 ] , 120 , top , 2 );
				}
			}
			else
			{
				// Every other type is handled by _draw5a.
				_draw5a( g );
			}
		}
	}
}
