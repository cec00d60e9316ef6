/*
 * Queues the layered background sprites for a field view and holds the effect-event, fighter,
 * airplane and quest-scheduling helpers of AppData. RenderZBackGround reads the viewport rect and
 * the camera once. It then sends sprites to InsertGameObject in passes, each with its own depth
 * argument: sky or clouds, the rotating backdrop, horizon rows, meteor entries for landform 3,
 * field.structureTable_ entries and starlit sky tiles. UpdateQuest checks the quest list and the
 * quest data against the current time. It reposts expired fixed quests, rolls random quests for
 * each scheduled hour since the saved check time, and completes at most one finished investigation
 * per call. The other methods search or edit the effect, fighter and airplane vectors, or draw
 * connection and frame sprites.
 */
namespace main{

	using bririlin.unity.ui;
	using bririlin.unity.util;
	using bririlin.common.cfg;
	using game;
	using game.field;
	using data;
	using bririlin.unity.graph;
	using bririlin.unity.math;
	using java.lang;
	using java.util;

	public partial class AppData:SaveRecorder{

		/// <summary>
		/// count is the frame counter for animated structure entries. camera[0] plus view.scroll_
		/// is the horizontal camera position that every parallax pass below scales.
		/// </summary>
		public void RenderZBackGround(Viewport view, Field field, int count){
			int[] viewR = view.GetViewRect();
			int left = viewR[ 0 ];
			int right = viewR[ 0 ] + viewR[ 2 ];
			int scroll = view.scroll_;
			float[] camera = view.GetCamera();
			// cx and cy are the screen point of the world origin: the view centre shifted by the
			// horizontal camera position, and vertically by -camera[1] + camera[2].
			int cx = viewR[ 0 ] + viewR[ 2 ] / 2 - (int)( camera[ 0 ] + scroll );
			int cy = viewR[ 1 ] + viewR[ 3 ] / 2 - (int)camera[ 1 ] + (int)camera[ 2 ];
			int[] r;
			int x, y;

			AreaData areaData = field.data_;
			int landform = field.landform_;
			// Each LANDFORMRESOURCES row holds three seb indices: top, rotation and horizon. A -1
			// in a slot turns that pass off.
			int[] landformResources = AreaData.LANDFORMRESOURCES[ landform ];
			int topSeb = landformResources[ 0 ];
			int rotationSeb = landformResources[ 1 ];
			int horizonSeb = landformResources[ 2 ];

			// For landform 3, a camera[2] of 1500 or more picks cloud frame 0, the seb 21 horizon
			// and the perspective path for meteor entries.
			bool IS_BEFOREHORIZON = ((camera[ 2 ] >= 1500) );

			//「空」
			if ( topSeb != -1 ){
				r = Util.GetBoundingRect( resStage_.seb[ topSeb ], 0 );
				// The sky strip's y comes from Graph.Easing, with camera[2] as the input, between
				// the view bottom and viewR[1] + r[3]. The strip is then tiled across the view
				// every r[2] pixels.
				y = Graph.Easing( viewR[ 1 ] + viewR[ 3 ], viewR[ 1 ] + r[ 3 ], 3000, (int)camera[ 2 ], 0 );
				for ( x = left ; x < right ; x += r[ 2 ] ){
					InsertGameObject( 0, 8, 0, -2000000, topSeb, 0, x, y );
				}
			} else if ( landform == 3 )
			{
				// This branch runs only when landform 3's row has no top seb. Seb 24 is then drawn
				// as a cloud band that scrolls at 1/100 of the camera.
				topSeb = 24;
				// 雲
				int frame = IS_BEFOREHORIZON ? 0 : 1;
				r = Util.GetBoundingRect( resStage_.seb[ topSeb ], frame );
				int ky = (int)( camera[ 0 ] + scroll );
				// Example: camera x 12345 and tile width 200 give 123, so tiling starts at -123. A
				// camera x of -250 gives -2, which becomes +2 and is pulled back to -198. The
				// first tile therefore never starts right of the view edge.
				int cloudX = ky / 100 % r[ 2 ];
				x = -cloudX;
				if ( x > 0 ) x -= r[ 2 ];
				for ( x += viewR[ 0 ] ; x < right ; x += r[ 2 ] ){
					if ( BririlinMath.CheckHitRect( x + r[ 0 ], viewR[ 1 ] + r[ 1 ], r[ 2 ] , r[ 3 ], viewR[ 0 ], viewR[ 1 ], viewR[ 2 ], viewR[ 3 ])){
						InsertGameObject( 0, 35, 0,
							-2000000,
							topSeb, frame, x, viewR[ 1 ],
							0, viewR[ 3 ] );
					}
				}
			}

			//「建物および地形BG」
			if ( rotationSeb != -1 ){
				// Frame 0 is filled at depth -400000. Frame 1 is added at -80000 only when the seb
				// has more than one frame.
				InsertGameObjectFill( viewR, rotationSeb, 0, cx, cy - 40, -400000 );
				if ( 1 < resStage_.seb[ rotationSeb ].GetMaxFrame() ){
					InsertGameObjectFill( viewR, rotationSeb, 1, cx, cy - 40, -80000 );
				}
			}
			// This override comes after the rotation pass, so it changes only the horizon rows
			// below.
			if ( landform == 3 &&IS_BEFOREHORIZON ){
			//褐色の地面によって地表が覆われているので横断する
				horizonSeb = 21;
			}

			// 地平線
			if ( horizonSeb != -1 ){
				//[背景 - - 雲の表示調整]
				int backgroundOffsetY = -50;
				int speedY = 30;
				// 雲
				int offsetY = speedY + (int)camera[ 1 ] / backgroundOffsetY * backgroundOffsetY;
				int executeLoop = 11;
				if ( landform == 3 ){
					executeLoop = 5;
					backgroundOffsetY = -100;
				}

				for ( int i = 0 ; i < executeLoop ; i++ ){
					int y2 = offsetY + i * backgroundOffsetY;
					// Rows share frames in threes. Rows 0-1 use frame 0, rows 2-4 frame 1, and row
					// 10 frame 3. Landform 3 uses one frame per row instead. Both are clamped to
					// the seb's frame count.
					int frame = ( i + 1 ) / 3;
					// 空地平線(前後での動的部分)
					if ( landform == 3 ){
						frame = i;
					}
					frame = Clamp( frame, 0, resStage_.seb[ horizonSeb ].GetMaxFrame() - 1 );

					// 背景「空」での地平線
					int backgroundOffsetRange = 2960;
					if ( landform == 3 ){
						// For landform 3 the projection range grows with the view height. A
						// 400-pixel view gives 3100.
						backgroundOffsetRange = 3000 + viewR[ 3 ] / 4;
					}

					// The row is projected at the negated horizontal camera position. pr[0] gives
					// its horizontal phase, and pr[1] - pr[2] gives its vertical offset from cy.
					float[] pr = GetPerspectiveRender( -( camera[ 0 ] + scroll ), y2, backgroundOffsetRange, 0.0f, camera[ 1 ], camera[ 2 ] );
					r = Util.GetBoundingRect( resStage_.seb[ horizonSeb ], frame );
					int width = r[ 2 ];
					y = cy + (int)( pr[ 1 ] - pr[ 2 ] );
					// The 0.01f keeps values that sit just under an integer from truncating one
					// pixel low. The modulo and the shift below put the first tile at or left of
					// the view edge, so the row is seamless.
					x = (int)( pr[ 0 ] + 0.01f ) % width;
					if ( x > 0 ){
						x -= width;
					}
					x += viewR[ 0 ];
					for ( ; x < right ; x += width ){
						if ( !BririlinMath.CheckHitRect( x + r[ 0 ], y + r[ 1 ], r[ 2 ], r[ 3 ], viewR[ 0 ], viewR[ 1 ], viewR[ 2 ], viewR[ 3 ])){
							continue;
						}

						// Depth is y2 * 200, so each row gets its own depth band. For example, y2
						// = 130 gives 26000.
						InsertGameObject(
							0, 8, 0,
							y2 * 200, horizonSeb, frame,
							x, y );
					}
				}
			} 
			// 夜の平原は流星を表示
			if (landform == 3)
			{
				// Each view.lightnings_ entry is an int array. e[0] selects seb 13 (value 1) or
				// seb 57. e[1] is the frame, e[2] and e[3] the position, e[4] drives the extra
				// depth, and e[5] is a parallax percentage.
				for (int i = 0; i < view.lightnings_.Size(); i++)
				{
					int[] e = (int[])view.lightnings_.ElementAt(i);
					
					float y2 = e[3] - camera[1];
					int topSeb2 = 0;
					int lightningFrame = 0;
					int depth = 2000;
					int depth2 = 0;

					// 本体
					if (e[0] == 1)
					{
						topSeb2 = 13;
						lightningFrame = e[1];
						// On the perspective path, entries more than 400 above the camera height,
						// or below it, are skipped.
						if (IS_BEFOREHORIZON && (y2 > 0 || y2 < -400)) continue;

						depth2 = (e[3] + 50) * 200;
						// 本体はずらす
						if (!IS_BEFOREHORIZON)
							lightningFrame += 3;
					} else
					{
						topSeb2 = 57;
						lightningFrame = e[1];
						if (IS_BEFOREHORIZON && (y2 > 0 || y2 < -400)) continue;

						depth2 = (e[3] + 100) * 200;
					}

					// depth starts at 2000 and adds Graph.Easing of e[4]. It is stored in field 14
					// of the inserted object, separate from the depth2 argument.
					depth += Graph.Easing(255, 0, 4, e[4], -80);
					int[] r2 = Util.GetBoundingRect(resStage_.seb[topSeb2], lightningFrame);


					if (IS_BEFOREHORIZON)
					{
						// The projection range is the same as for the landform 3 horizon rows plus
						// 20, so entries sit just beyond those rows.
						int backgroundOffsetRange = 3000 + viewR[3] / 4 + 20;
						float[] pr = GetPerspectiveRender(e[2], e[3], backgroundOffsetRange, camera[0] + scroll, camera[1], camera[2]);
						int x2 = cx + (int)pr[0];
						y = cy + (int)(pr[1] - pr[2]);
						if (!BririlinMath.CheckHitRect(x2 + r2[0], y + r2[1], r2[2], r2[3], viewR[0], viewR[1], viewR[2], viewR[3]))
						{
							continue;
						}

						// 本体
						int id = InsertGameObject(
							0, 8, 0,
							depth2, topSeb2, lightningFrame, x2, y );
						// InsertGameObject returns the index of the new entry. Field 14 of that
						// entry is then overwritten with depth.
						gameObjects_[0][id][14] = depth;
					} else
					{
						// 本体
						if (e[5] == 0)
						{
							// With e[5] zero, the entry is projected with range 0 and the camera x
							// without scroll. It is inserted without a visibility test.
							float[] pr = GetPerspectiveRender(e[2], e[3], 0, camera[0], camera[1], camera[2]);
							int id = InsertGameObject(
							0, 8, 0,
							depth2, topSeb2, lightningFrame, cx + (int)pr[0], cy + (int)(pr[1] - pr[2]));
							gameObjects_[0][id][14] = depth;
						}else
						{

							// Scroll here is e[5] percent of the camera movement. Example: camera
							// 1000 with e[5] = 50 moves the entry 500 pixels left of its e[2]
							// offset from the view centre.
							int x3 = (int)(camera[0] + scroll) * e[5] / 100;
							x = viewR[0] + viewR[2] / 2 - x3 + e[2];

							y = e[3];

							// 本体
							if (e[0] == 1)
							{
								// Seb 13 entries at 50 percent parallax or less go to depth
								// -500000, faster ones to -100000. Only these get cy added to
								// their y. Seb 57 entries keep the raw e[3].
								if (e[5] <= 50)
								{
									depth2 = -500000;
								} else
								{
									depth2 = -100000;
								}

								y += cy;
							} 
							else
							{
								depth2 = -1800000;
							}

							if (!BririlinMath.CheckHitRect(x + r2[0], y + r2[1], r2[2], r2[3], viewR[0], viewR[1], viewR[2], viewR[3]))
							{
								continue;
							}
							int id = InsertGameObject(
							0, 8, 0,
							depth2, topSeb2, lightningFrame, x, y);
							gameObjects_[0][id][14] = depth;
						}
					}
				}
			}


			// 地形BG２等の表示
			for ( int i = 0 ; i < field.structureTable_.Size() ; i++ ){
				// Fields used here: [0] seb, [1] frame or -1, [2] x offset, [3] y, [4] depth base,
				// [5] y lift, [6] parallax percent, [7] spacing, [8] group size, [9] group width,
				// [10] start frame, [11] extra ticks per frame.
				int[] r3 = (int[])field.structureTable_.ElementAt( i );

				Seb seb = resStage_.seb[ r3[ 0 ] ];

				int frame = r3[ 1 ];
				if ( frame == -1 ){
					int start = r3[ 10 ];
					if ( start < 0 ){
						// A negative start is folded to a positive phase. Example: 4 frames,
						// r3[11] = 2 and start -1 give |8 + 1| = 9.
						start = JMath.Abs( seb.GetMaxFrame() * r3[ 11 ] - start );
					}
					// Each frame is held r3[11] + 1 ticks. Example: start 9, count 10 and r3[11] =
					// 2 give 19 / 3 = 6, and 6 % 4 = 2.
					frame = ( start + count ) / ( r3[ 11 ] + 1 ) % seb.GetMaxFrame();
				}

				r = Util.GetBoundingRect( seb, frame );
				y = r3[ 3 ];
				int depth = r3[ 4 ] * 200 + y * 10;
				// A parallax above 100 anchors the entry to view.groundWidth_ - 40 plus its y
				// offset. Its depth then follows that y alone.
				if ( r3[ 6 ] > 100 ){
					y = view.groundWidth_ - 40 + r3[ 3 ];
					depth = y * 200;
				}
				// ha is the entry's scroll: r3[6] percent of the camera x. 100 moves with the
				// camera, and 0 stays fixed.
				int ha = (int)( camera[ 0 ] + scroll ) * r3[ 6 ] / 100;
				x = viewR[ 0 ] + viewR[ 2 ] / 2 - ha;

				//　y軸の回転
				if ( r3[ 8 ] != -1 ){
					int width = r3[ 9 ];
					//< y 円筒を描画する水平(x)方向の回転、半径
					if ( width <= 0 ) break;
					x = ( -ha + r3[ 2 ] ) % width;
					if ( x > 0 ){
						x -= width;
					}
					x += viewR[ 0 ] + viewR[ 2 ] / 2 ;						
					int k = 0;
					// The sprite is placed r3[5] above its y, relative to cy.
					int height = cy + y - r3[ 5 ];
					while ( true ){
						int x2 =viewR[ 0 ]+x + k * r3[ 7 ];
						// 表示画面を外れたら以下をスキップ
						if ( viewR[ 0 ] + viewR[ 2 ] <= x + r[ 0 ]){
							break;
						}
						if ( BririlinMath.CheckHitRect(x2 + r[ 0 ], height + r[ 1 ], r[ 2 ], r[ 3 ], viewR[ 0 ], viewR[ 1 ], viewR[ 2 ], viewR[ 3 ])){
							InsertGameObject(
								0, 8, 0,
								depth - x2 / 10, r3[ 0 ], frame, x2, height );
						}

						k++;
						if ( k >= r3[ 8 ] ){
							x += r3[ 9 ];
							k = 0;
						}
					}
				} else if ( r3[ 7 ] != -1 ){
					// Simple mode repeats every r3[7] pixels. The phase is wrapped to zero or
					// below, and x stays relative to the view left until x2 is formed.
					x = ( x + r3[ 2 ] ) % r3[ 7 ];
					if ( x > 0 ){
						x -= r3[ 7 ];
					}
					int height = cy + y - r3[ 5 ];
					for ( ; x < viewR[ 2 ] + r3[ 7 ] ; x += r3[ 7 ] ){
						int x2 = viewR[ 0 ] + x;
						if ( BririlinMath.CheckHitRect(x2 + r[ 0 ], height + r[ 1 ], r[ 2 ], r[ 3 ], viewR[ 0 ], viewR[ 1 ], viewR[ 2 ], viewR[ 3 ])){
							InsertGameObject(
								0, 8, 0,
								depth - x2 / 10, r3[ 0 ], frame, x2, height );
						}
					}
				}
			}

			if ( field.starlitSkyTable_ != null ){
				// ii and jj are the camera position scaled down by 1000, with camera[2] also
				// multiplied by 10. Tiles are 20 pixels square.
				int ii = (int)( ( camera[ 0 ] + scroll ) ) / 1000;
				int jj = (int)( -camera[ 2 ] ) * 10 / 1000;
				// This is floor division for negatives. ii = -1 gives -20 / 20 = -1, ii = -20
				// gives -1, and ii = -21 gives -2.
				int i = ( ii < 0 ? ii - 20 + 1 : ii ) / 20;
				int j = ( jj < 0 ? jj - 20 + 1 : jj ) / 20;
				// Enough tiles to cover the view plus one. A width of 240 gives 259 / 20 + 1 = 13.
				int loopX = ( viewR[ 2 ] + 20 - 1 ) / 20 + 1;
				int loopY = ( viewR[ 3 ] + 20 - 1 ) / 20 + 1;
				x = -ii;
				y = -jj;
				int starlitSkyMax = resStage_.seb[ 54 ].GetMaxFrame();
				for ( int sx = 0 ; sx < loopX ; sx++ ){
					for ( int sy = 0 ; sy < loopY ; sy++ ){
						int iii = i + sx;
						int jjj = j + sy;
						// Indices wrap in both directions. With a row length of 16, iii = -3 gives
						// -3 % 16 = -3, and then 13.
						int iiii = iii % field.starlitSkyTable_[ 0 ].Length;
						if ( iiii < 0 )
							iiii += field.starlitSkyTable_[ 0 ].Length;
						int jjjj = jjj % field.starlitSkyTable_.Length;
						if ( jjjj < 0 )
							jjjj += field.starlitSkyTable_.Length;
						int[][] panel = field.starlitSkyTable_[ jjjj ][ iiii ];
						foreach ( int[] star in panel ){
							// The star offset is added to the tile origin, shifted by the scaled
							// camera. Stars on or outside the view border are skipped.
							int xx = viewR[ 0 ] + iii * 20 + star[ 0 ] + x;
							int yy = viewR[ 1 ] + jjj * 20 + star[ 1 ] + y;
							int viewLeft = viewR[ 0 ];
							int viewTop = viewR[ 1 ];
							if ( xx <= viewLeft || xx >= viewLeft + viewR[ 2 ] || yy <= viewTop || yy >= viewTop + viewR[ 3 ] ){
								continue;
							}
							// star[2] + star[3] is capped at the last frame of seb 54.
							int frame = ClampMax( star[ 2 ] + star[ 3 ], starlitSkyMax - 1 );
							InsertGameObject( 0, 8, 0, -1800000, 54, frame, xx, yy );
						}
					}
				}
			}
		}

		public void InsertGameObjectFill( int[] viewport, int seb, int frame, int x, int y, int depth ){
			InsertGameObjectFill( viewport, seb, frame, x, y, depth, 0 );
		}
		/// <summary>
		/// x is relative to viewport[0]. A step of zero or less falls back to the frame's bounding
		/// width. Tiles run until x reaches the viewport width.
		/// </summary>
		public void InsertGameObjectFill( int[] viewport, int seb, int frame, int x, int y, int depth, int step ){
			short[] r = resStage_.seb[ seb ].GetBoundingRect( frame );
			if ( step <= 0 ){
				step = r[ 2 ];
			}

			// Example: step 64 and x = 100 give 36 and then -28. Tiles are placed at -28, 36, 100
			// and so on. A negative x such as -100 gives -36 and stays.
			x %= step;
			if ( x > 0 ) x -= step;
			for ( ; x < viewport[ 2 ] ; x += step ){
				int left = viewport[ 0 ] + x;
				if ( !BririlinMath.CheckHitRect( left + r[ 0 ], y + r[ 1 ], r[ 2 ], r[ 3 ], viewport[ 0 ], viewport[ 1 ], viewport[ 2 ], viewport[ 3 ] ) ){
					continue;
				}
				InsertGameObject(
						0, 8, 0,
						depth,
						seb, frame, left, y
					);
			}
		}

		public void AddEffectEvent( game.Effect.Event evt ){
			effectEvents_.AddElement( evt );
		}

		public void ClearEffectEvents(){
			effectEvents_.RemoveAllElements();
		}

		/// <summary>
		/// Linear scan that returns the first event whose fighter reference and id both match, or
		/// null.
		/// </summary>
		public Effect.Event SearchEffectEvents( Fighter fighter, int evtId ){
			for ( int i = 0 ; i < effectEvents_.Size() ; i++ ){
				Effect.Event e = (Effect.Event)effectEvents_.ElementAt( i );
				if ( e.fighter_ == fighter && e.id_ == evtId ) return e;
			}
			return null;
		}

		public Effect.Event SearchEffectEvents( Effect effect, int evtId ){
			for ( int i = 0 ; i < effectEvents_.Size() ; i++ ){
				Effect.Event e = (Effect.Event)effectEvents_.ElementAt( i );
				if ( e.effect_ == effect && e.id_ == evtId ) return e;
			}
			return null;
		}

		public void RemoveEffectEvents( Effect.Event evt ){
			effectEvents_.RemoveElement( evt );
		}

		public void DrawConnecting( Graphics g, int x, int y ){
			DrawConnecting( g, x, y, false );
		}
		/// <summary>
		/// connectFrame_ advances once per call, including simple calls, so the animation speed
		/// depends on call rate. A null resConnect_ returns before the counter moves.
		/// </summary>
		public void DrawConnecting( Graphics g, int x, int y, bool simple ){
			if ( resConnect_==null ) return;
			if ( !simple ){
				// Part 0 alternates its frame every 12 calls. Part 1 bobs 1 pixel every 6 calls
				// and cycles 3 frames every 2 calls.
				resConnect_.DrawSeb( g, x, y, 0, connectFrame_ / 12 % 2 );
			}
			resConnect_.DrawSeb( g, x, y + 11, 2 );
			if ( !simple ){
				resConnect_.DrawSeb(
						g, x, y - 5 - connectFrame_ / 6 % 2,
						1, connectFrame_ / 2 % 3
					);
			}
			connectFrame_++;
		}


		public Fighter SearchFighter( Airplane airplane ){
			return SearchFighter( airplane, -1 );
		}
		/// <summary>
		/// The fighter must match both the airplane reference and useType_, so the shorter overload
		/// finds only fighters whose useType_ is -1.
		/// </summary>
		public Fighter SearchFighter( Airplane airplane, int useType ){
			int i = SearchFighterIndex( airplane, useType );
			if ( i != -1 )
				return (Fighter)( fighters_.ElementAt( i ) );
			return null;
		}


		public int SearchFighterIndex( Airplane airplane ){
			return SearchFighterIndex( airplane, -1 );
		}
		public int SearchFighterIndex( Airplane airplane, int useType ){
			for ( int i = 0 ; i < fighters_.Size() ; i++ ){
				Fighter fighter = (Fighter)( fighters_.ElementAt( i ) );
				if ( fighter.airplane_ == airplane && fighter.useType_ == useType )
					return i;
			}
			return -1;
		}


		public Airplane SearchAirplane( int id ){
			// The scan runs from the end, so among airplanes sharing an id, the last one added is
			// returned.
			for ( int i = airplanes_.Size() - 1 ; 0 <= i ; i-- ){
				Airplane airplane = (Airplane)( airplanes_.ElementAt( i ) );
				if ( airplane.id_ == id ){
					return airplane;
				}
			}
			return null;
		}

		public void DrawScreenFrame( Graphics g, int x, int y, int width, int height ){
			// The four corners are drawn at 5-pixel insets. The edges fill width - 10 and height -
			// 10 between them.
			resField_.DrawSeb( g, x, y, 2, 0 );
			resField_.DrawSeb( g, x + width - 5, y, 2, 1 );
			resField_.DrawSeb( g, x, y + height - 5, 2, 2 );
			resField_.DrawSeb( g, x + width - 5, y + height - 5, 2, 3 );
			DrawSebRepeat( g, resField_, x + 5, y, 2, 4, width - 10, -1 );
			DrawSebRepeat( g, resField_, x, y + 5, 2, 7, -1, height - 10 );
			DrawSebRepeat( g, resField_, x + 5, y + height - 5, 2, 6, width - 10, -1 );
			DrawSebRepeat( g, resField_, x + width - 5, y + 5, 2, 5, -1, height - 10 );
		}


		public bool UpdateQuest(){
		
			return UpdateQuest( true );
		}
		/// <summary>
		/// Returns false at once without FLAG_QUEST. When invest is true, returns true as soon as
		/// one investigated quest is completed.
		/// </summary>
		public  bool UpdateQuest(bool invest){
		
			int npcNum = 0;
			int randNum = 0;
			if ( !Check( FLAG_QUEST ) ) return false;
			long currentTimeMillis = GetTimeMillis(); 

			// The backward scan keeps RemoveElementAt from skipping entries. Quests that survive
			// are counted into randNum or npcNum for the random roll below.
			for (int i = (questList_.Size() - 1); i >= 0; i-- ){
	            Quest quest =(Quest) questList_.ElementAt( i );
	            if ( ( quest.state_ == 0 ) && ( quest.GetPostedRemainingTime() == 0) ){
	            	
	                questList_.RemoveElementAt( i );
	                QuestData questData =  quest.data_;
	                if ( !questData.IsRandomQuest() ){
	                    
		                // Quest data with no repost settings ends at state 1. Otherwise it waits
		                // in state 4 from the end of the posting for a random postRe_ time.
		                if ( questData.postRe_.Length == 0 ){
		                	 //{フィールド掲示の再設定項目が設定されていない、掲示終了}
		                	 questData.ChangeState( 1 );
		                } else{
		           
		                    questData.rePostBeginTime_ = quest.postTimeBegin_ + quest.postTimeLength_;
		                    questData.rePostTimeLength_ = GetRandomTime( questData.postRe_ );
		                    questData.ChangeState( 4 );
		                    // The loop catches up on missed cycles. Each elapsed wait opens a
		                    // postHour_ window. If now falls inside it, a quest is made from the
		                    // window start; otherwise the next wait begins at the window end.
		                    while ( true ){
		                        if ((currentTimeMillis - questData.rePostBeginTime_) < questData.rePostTimeLength_ ){
		                            break;
		                        }
		                        questData.ChangeState( 1 );
		                        long beginTime = questData.rePostBeginTime_ + questData.rePostTimeLength_;
		                        long nextTimeLength = GetRandomTime( questData.postHour_ );
		                        if (nextTimeLength > (currentTimeMillis - beginTime)){
		               
		                            quest = MakeQuest( questData, beginTime, true );
		                            // The posted length gets an extra 180000 ms, which is three
		                            // minutes.
		                            quest.postTimeLength_ = nextTimeLength + 180000L;
		                            break;
		                        }
		                        questData.rePostBeginTime_ = beginTime + nextTimeLength;
		                        questData.rePostTimeLength_ = GetRandomTime( questData.postRe_ );
		                        questData.ChangeState( 4 );
		                    }
		                }
		            }
	            }else if ( quest.data_.Check( 4 ) ){
	            	
	                questList_.RemoveElementAt( i );
	            }else if (quest.IsRandomQuest()){
	            	randNum++;
	            }else{
	            npcNum++;
	            }
	        }
		 	   // {NPC別/固定クエスト復活}
	        for (int j = 0; j < questData_.Length; j++){
	            QuestData qd = questData_[ j ];
	            if ( ( qd == null ) || qd.IsRandomQuest() ) continue;

	            // Same catch-up as above for stored quest data in state 4. Quest data with
	            // postRandom_ stops at state 1 and is left to the hourly roll.
	            if ( qd.state_ == 4 ){
	                while ( true ){
	                    if ( ( currentTimeMillis - qd.rePostBeginTime_ ) >= qd.rePostTimeLength_ ){
	           
	                        qd.ChangeState( 1 );
	                        if ( qd.postRandom_ ) break;
	                        //{連続掲示項目}
	                        long beginTime = qd.rePostBeginTime_ + qd.rePostTimeLength_;
	                        long nextTimeLength = GetRandomTime( qd.postHour_ );
	                        if ((currentTimeMillis - beginTime) < nextTimeLength ){
	    
	                            Quest quest = MakeQuest( qd, beginTime, true );
	                            quest.postTimeLength_ = nextTimeLength + 180000L;
	                            break;
	                        }
	                        qd.rePostBeginTime_ = beginTime + nextTimeLength;
	                        qd.rePostTimeLength_ = GetRandomTime( qd.postRe_ );
	                        qd.ChangeState( 4 );
	                    }else{
	                        break;
	                    }
	                }
	            } else if ( ( qd.state_ == 1 ) && ( !qd.postRandom_ ) ){
	                // Fixed quest data in state 1 that is not postRandom_ gets a quest
	                // immediately.
	                MakeQuest( qd, true );
	            }
	        }
		
			 if ( Check( FLAG_QUEST_RANDOM ) ){
	            int[] hours = RANDOM_QUEST_HOURS;
	            bool first = false;
	            long time = currentTimeMillis;
	            // - - - - - - 時刻トリガーイベントのクエストを検査し、リミット内であれば配置する{
	            long sl = ClampMin( (long)save_.lngs[ 5 ], time - 230400000L );
	            if ( sl + 60000L <= time){
	                JTimeZone tz = JTimeZone.GetTimeZone( (string)sysSave_.strs[ 9 ] );
	                JCalendar calendar = JCalendar.GetInstance( tz );
	                calendar.SetTime( new JDate( sl ) );
	                // In java.util.Calendar numbering, fields 11-14 are hour of day, minute,
	                // millisecond and second. ctm becomes midnight of sl's day in the time zone
	                // stored in sysSave_.strs[9].
	                calendar.Set( 11 , 0 );
	                calendar.Set( 12 , 0 );
	                calendar.Set( 14 , 0 );
	                calendar.Set( 13 , 0 );
	                JDate date = calendar.GetTime();
	                long ctm = date.GetTime();
	                	do{
		                    for (int i = 0; i < hours.Length; i++){
		                        long tm = ctm + (long)( hours[ i ] * 60 * 60 ) * 1000;
		                        // Every RANDOM_QUEST_HOURS time in [sl, now), on every day from
		                        // sl's midnight through today, triggers rolls.
		                        if ( ( sl <= tm ) && ( tm < time ) ){
		                            // Only the first triggered hour also picks one random
		                            // postRandom_ quest data in state 1.
		                            if ( !first ){
		                                Vector qds = new Vector();
		                                for ( int j = 0 ; j < questData_.Length ; j++ ){
		                                    QuestData qd = questData_[ j ];
		                                    if ( ( qd == null ) || qd.IsRandomQuest() ) continue;
		                                    if ( ( qd.state_ == 1 ) && qd.postRandom_ ){
		                                        qds.AddElement( qd );
		                                    }
		                                }
		                                if ( 0 < qds.Size() ){
		                                    QuestData selected = (QuestData)qds.ElementAt( Util.Random( qds.Size() ) );
		                                    MakeQuest( selected, true );
		                                }
		                                first = true;
		                            }
		                            // The first roll is certain when no random quests are counted.
		                            // Once there are some, Graph.Easing lowers it according to the
		                            // total quest count.
		                            int percent = 100 ;
		                            if ( randNum>=1 )
		                            {
		                                percent=Graph.Easing( 100, 50, 3, npcNum + randNum - 3, 0 );
		                            }
		                            if( Util.Random( 100 ) < percent  )
		                            {
		                            	
		                                // The quest's date is the trigger hour plus up to 59
		                                // random minutes, passed through ClampMax with now.
		                                AddRandomQuest( ClampMax( tm + ( Util.Random( 60 ) * 60000 ), time ) );
		                                randNum++;
		                            }
		                            // Below 4 random quests the second roll uses half the chance.
		                            // At 4 the counter resets to 0 and the second roll keeps the
		                            // full chance.
		                            if ( randNum < 4 ){
		                                percent /= 2;
		                            }else
		                            {
		                                randNum=0;
		                            }
		                            if( Util.Random( 100 ) < percent )
		                            {
		                                AddRandomQuest( ClampMax( tm + ( Util.Random( 60 ) * 60000 ), time ) );
		                                randNum++;
		                            }
		                        }
		                    }
		                    // The day step is 86400000 ms. The loop still covers the day
		                    // containing now, because the break is tested after the step.
		                    ctm += ( ( 24 * 60 * 60) * 1000 );
		                    if ( time < ctm ) break;
		                }while(true);
		                // The check time is saved only when the scan ran, so the next scan starts
		                // where this one ended.
		                save_.lngs[ 5 ] = (SecureLong)time;
		            }
	            // - - - - - - }
	        }

	        if ( invest ){
	            // Only the first state-2 quest whose investigation time has elapsed is completed
	            // per call.
	            for ( int i = ( questList_.Size() - 1 ) ; 0 <= i ; i-- ){
	                Quest quest = (Quest)questList_.ElementAt( i );
	                if ( quest.state_ == 2 ){
	                    long l = currentTimeMillis - quest.investStartTime_;
	                    if ( l >= quest.GetInvestTimeLength() ){
	                        CompleteQuest( quest, true );
	                        return true;
	                    }
	                }
	            }
	        }
			return false;
		}
		public void AddRandomQuest(){
			AddRandomQuest( GetTimeMillis() );
		}
		public void AddRandomQuest( long date ){

			// weight holds two kinds of quest: NPC at index 0 and random at index 1. Each existing
			// type-0 quest divides weight[0] by 4, and each type 1 or 2 quest halves weight[1].
			// Two NPC quests leave 100 / 4 / 4 = 6.
			int[] weight = new int[ 2 ];
			Util.ArrayInit( weight, 100 );
			int[] count = new int[ 5 ];
			for ( int i = 0 ; i < questList_.Size() ; i++ ){
				Quest quest = (Quest)( questList_.ElementAt( i ) );
				if ( quest.questType_ == 0 ){
					weight[ 0 ] /= 4;
				}
				else if ( quest.questType_ == 1 || quest.questType_ == 2 ){
					weight[ 1 ] >>= 1;
				}
				// questType_ indexes count, so it must lie in 0..4.
				count[ quest.questType_ ]++;
			}
			int[] weight2 = new int[ 5 ];
			for ( int i = 0 ; i < count.Length ; i++ ){
				switch ( i ){
					case 1:
					case 2:
					// - - - - - - ランダムクエスト（治安維持、反市民制圧）は重複確率を加味
						weight2[ i ] = 100;
						for ( int j = 0 ; j < count[ i ] ; j++ ){
							weight2[ i ] >>= 1;
						}
						break;
				}
			}

			// Up to five attempts; the loop stops after the first quest that MakeQuest returns.
			for ( int i = 0 ; i < 5 ; i++ ){
				int type = Util.RandomChoice( weight );
				int qt = -1;
				// - - - - - - npcクエストor輸送,緊急出撃
		 		if ( type == 0 ){
		    		//{npcクエスト}
		    		qt = 0;
		 		} else{
		    		//{ランダムクエスト}
		    		qt = Util.RandomChoice( weight2 );
		    
		    //以下はこのフィールドは治安維持または反市民制圧が選ばれた時はフィールドを取ってきて	
		    //さらにQuestDataがそのフィールドに対応するQuestかどうか検査している
		    
		    
		 		}
		 		QuestData questData = null;
		 		Quest quest = null;


		 		// - - - - - - 治安維持,反市民制圧
		 		if ( ( qt == 1 ) || ( qt == 2 ) ){
		    		quest = MakeRandomQuest( qt );
		            AreaData areaData = quest.GetField();
		            Vector qds = new Vector();
		            for ( int j = 0 ; j < questData_.Length ; j++ ){
		                QuestData qd = questData_[ j ];
		                if ( ( qd != null ) && ( qd.IsRandomQuest() ) && ( qd.questType_ == qt ) ){
		                   // 地形指定なし、或いは地形一致のみ追加
		                    if ( ( qd.randomLand_ == -1 ) || ( qd.randomLand_ == areaData.baseLandform_ ) ){
		                    	qds.AddElement( qd );
		                    }
		               }

		            }
		            // An empty candidate list ends all remaining attempts, not just this one.
		            if ( qds.Size() == 0 ){
		                break;
		            }
		            questData = (QuestData)qds.ElementAt( Util.Random( qds.Size() ) );
		        } else{
		            Vector qds = new Vector();
		            for ( int j = 0 ; j < questData_.Length ; j++ ){
		                QuestData qd = questData_[ j ];
		                if ( ( qd != null ) && ( qd.IsRandomQuest() ) && ( qd.questType_ == qt ) ){
		                    qds.AddElement( qd );
		                }
		            }
		            if ( qds.Size() == 0 ){
		                break;
		            }
		            questData = (QuestData)qds.ElementAt( Util.Random( qds.Size() ) );
		            // - - - - - - 輸送任務はマップがなくてもいい
		            quest = MakeRandomQuest( qt );
		        }
		        if( quest == null ){
		            continue;
		        }
		        Quest newquest = MakeQuest( questData, date, true, quest );

		        if ( newquest != null ){
		            if ( ( newquest.questType_ == 1 ) || ( newquest.questType_ == 2 ) ){
		                // Types 1 and 2 get 150 or 200 percent of the level's clear point as
		                // rankPoint_, keyed on the selected data's type. A clear point of zero or
		                // less leaves rankPoint_ unchanged.
		                int clearPoint = StageData.GetPrizeClearPoint( newquest.level_ );
		                if ( clearPoint > 0 ){
		                    if ( questData.questType_ == 1 ){
		                        newquest.rankPoint_ = clearPoint * 150 / 100;
		                    }
		                    if ( questData.questType_ == 2 ){
		                        newquest.rankPoint_ = clearPoint * 200 / 100;
		                    }
		                }
		            }
		        }
		        if ( Config.DEBUG && ( newquest != null ) ){
		            Log.Info( "ﾗﾝﾀﾞﾑｸｴｽﾄ[ " + newquest.GetName() + " ]" );
		        }
		        if ( newquest != null ) break;
		    }
		}
	}
}
