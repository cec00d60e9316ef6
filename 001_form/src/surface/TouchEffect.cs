/*
 * Holds one short touch-feedback animation that grows and fades on a surface. Init records the
 * surface, effect kind, position, start time and optional component key, and clears motion. Frame
 * moves the position by velocity and acceleration and reports expiry after eight 50 ms steps. Draw
 * picks a drawing path by id_, derives a step count from elapsed time, fades alpha and raises a
 * scale around a center point, then restores the graphics matrix. Room-object kinds snapshot the
 * object's frame and count on first draw, and DrawRoomObject reads that snapshot.
 */
using java.lang;
using bririlin.unity.form;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.ui;
using form;
using main;

namespace surface {

	public class TouchEffect {
		public const int ID_BUTTON = 0;
		public const int ID_ROOMOBJ = 1;
		public const int ID_FIELD_CELL = 2;
		public const int ID_FIELD_ARW = 3;
		public const int ID_CARD = 4;
		public const int ID_TARGET = 5;
		public const int ID_TAB = 6;
		public const int ID_LOT_BTN = 7;
		public const int ID_GRADATION_BOX = 8;
		public const int ID_PLANE = 9;

		/// <summary>
		/// Surface whose position and scale ratio map the effect's logical coordinates to screen
		/// pixels.
		/// </summary>
		public SurfaceBase surface_;
		public float x_;
		public float y_;
		public float vx_;
		public float vy_;
		public float ax_;
		public float ay_;
		/// <summary>
		/// Start time in milliseconds; every step count in Frame and Draw is measured from it.
		/// </summary>
		public long time_;
		/// <summary>
		/// Key of the touching component, or 0 when none was given.
		/// </summary>
		public long key_;
		public int id_;
		/// <summary>
		/// Payload whose shape depends on id_, such as an object[] for buttons and cards or an
		/// int[] rectangle for tabs.
		/// </summary>
		public object arg_;

		//
		// タッチエフェクト管理用の一時変数
		//
		private object var_;
		/// <summary>
		/// Time of the last Frame call, used to get the step length for motion.
		/// </summary>
		internal long lastFrameTime_;

		public TouchEffect() {
		}

		public void Init( SurfaceBase surface, int id, float x, float y, TouchComponent component ) {
			Init( surface, id, x, y, component, null );
		}

		/// <summary>
		/// Resets velocity and acceleration, so a reused instance starts at rest.
		/// </summary>
		public void Init( SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg ) {
			surface_ = surface;
			id_ = id;
			x_ = x;
			y_ = y;
			time_ = lastFrameTime_ = JSystem.CurrentTimeMillis();
			arg_ = arg;

			key_ = 0;
			if( component != null ) {
				key_ = component.GetKey();
			}

			vx_ = vy_ = 0;
			ax_ = ay_ = 0;
		}

		/// <summary>
		/// Returns true once expired: 420 ms elapsed gives cnt 8, which reaches the limit.
		/// </summary>
		public bool Frame() {
			int limitcnt = 8;
			int cnt = (int)( JSystem.CurrentTimeMillis() - time_ ) / 50;
			if( cnt >= limitcnt ) {
				return true;
			}

			double _vx = vx_;
			double _vy = vy_;

			// Seconds since the previous Frame; position moves with the old velocity, then
			// velocity takes the acceleration.
			float diffTime = ( JSystem.CurrentTimeMillis() - lastFrameTime_ ) / 1000.0f;
			x_ += vx_ * diffTime;
			y_ += vy_ * diffTime;
			vx_ += ax_ * diffTime;
			vy_ += ay_ * diffTime;
			// A velocity that changes sign stops at zero instead: vx 10, ax -100 over 0.2 s gives
			// -10, which becomes 0.
			if( ( _vx >= 0 && vx_ < 0 ) ||
				( vx_ >= 0 && _vx < 0 ) ) {
				vx_ = 0;
			}
			if( ( _vy >= 0 && vy_ < 0 ) ||
				( vy_ >= 0 && _vy < 0 ) ) {
				vy_ = 0;
			}

			lastFrameTime_ = JSystem.CurrentTimeMillis();

			return false;
		}

		public void Draw( Graphics g ) {
			float ratio = surface_.GetScaleRatio() / 100.0f;

			// Same 50 ms step count as Frame; each kind turns it into falling alpha and rising
			// scale.
			int cnt = (int)( JSystem.CurrentTimeMillis() - time_ ) / 50;
			if( id_ == ID_BUTTON ) {
				// Payload is {Image, float[6]}: rect[0..1] is the drawn size and rect[2..5] the
				// source region, rounded with +0.5.
				object[] btn = (object[])arg_;
				Image img = (Image)btn[ 0 ];
				float[] rect = (float[])btn[ 1 ];
				// Alpha drops by 18 per step: 160 at start, 16 at step 8, none from step 9.
				int alpha = 160 - 18 * cnt;
				if( alpha <= 0 ) {
					return;
				}
				// Size grows by 2.5 per step, and the origin moves back by half so the growth
				// stays centered.
				float addWidth = 2.5f * cnt * ratio;
				float addHeight = 2.5f * cnt * ratio;
				float _x = surface_.GetX() + x_ * ratio - addWidth / 2;
				float _y = surface_.GetY() + y_ * ratio - addHeight / 2;
				float width = rect[ 0 ] * ratio;
				float height = rect[ 1 ] * ratio;
				// Blended mode with the effect alpha; plain mode is restored right after drawing.
				g.SetRenderMode( 1, alpha, 255 - alpha );
				g.DrawScaledImage( img, _x, _y, width + addWidth, height + addHeight, (int)( rect[ 2 ] + 0.5f ), (int)( rect[ 3 ] + 0.5f ), (int)( rect[ 4 ] + 0.5f ), (int)( rect[ 5 ] + 0.5f ) );
				g.SetRenderMode( 0, 255, 0 );
			} else if( id_ == ID_ROOMOBJ ) {
				AppData appData = AppData.GetInstance();
				game.room.RoomObject obj = (game.room.RoomObject)arg_;

				// The snapshot is taken only on the first draw; later draws reuse it.
				if( var_ == null ) {
					var_ = new int[]{ obj.frame_, obj.count_ };
				}
				int frame = ( (int[])var_ )[ 0 ];
				int count = ( (int[])var_ )[ 1 ];

				int alpha = 128 - 15 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				// The original matrix is restored in finally, so an exception inside cannot leave
				// the scaled matrix set.
				Matrix orgMat = g.GetMatrix( null );
				try {
					// Starts at double size and grows 0.3 per step while alpha falls 15 per step
					// from 128.
					float scale = 2 + cnt * 0.3f;

					int scene = obj.scene_;
					int camX = appData.frmGame_.cam_[ scene ][ 0 ];
					int camY = appData.frmGame_.cam_[ scene ][ 1 ];

					int viewX = GameForm.VIEW_X;
					int viewY = GameForm.VIEW_Y;

					int offsetX = viewX - camX;
					// Camera Y is scaled by scroll_ as a percent, so scroll_ must be nonzero: camY
					// 40 with scroll_ 50 gives 80.
					int offsetY = viewY - camY * 100 / obj.scroll_;

					Seb seb = obj.GetSeb();
					short[] boundRect = seb.GetBoundingRect( frame );

					int paintX = obj.GetX() + offsetX;
					int paintY = obj.GetY() - obj.GetH() + offsetY;
					// Scaling center sits a third of the bounding height above the object's top.
					int __centerY = paintY - boundRect[ 3 ] / 3;
					Matrix orgMat2 = new Matrix();
					// Maps logical units to surface pixels, moves to the surface origin, then
					// scales about the center pixel so the effect grows in place.
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( paintX * ratio ), surface_.GetY() + (int)( __centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					DrawRoomObject( g, obj );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_FIELD_CELL ) {
				AppData appData = AppData.GetInstance();
				// Payload is {FieldChip, x, y, frame}.
				object[] objs = (object[])arg_;

				game.field.FieldChip chip = (game.field.FieldChip)objs[ 0 ];
				int x = (int)objs[ 1 ];
				int y = (int)objs[ 2 ];
				int frame = (int)objs[ 3 ];

				int[] cp = game.field.Field.GetCellLocation( x, y );

				int alpha = 128 - 15 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					float scale = 2 + cnt * 0.3f;

					int camX = appData.frmField_.camX_;
					int camY = appData.frmField_.camY_;

					int viewX = FieldForm.VIEW_X;
					int viewY = FieldForm.VIEW_Y;

					int offsetX = viewX - camX;
					int offsetY = viewY - camY;

					Seb seb = appData.resField_.seb[ 4 ];
					int paintX = chip.x_ + offsetX;
					int paintY = chip.y_ + offsetY;

					short[] boundRect = seb.GetBoundingRect( 0 );
					// When the chip's index matches the cell at (x, y), a different sprite bobs by
					// a sine of 35*frame times 4 and draws at (x, y).
					if( chip.xi_ == cp[ 0 ] && chip.yi_ == cp[ 1 ] ) {
						int _offsetY = -(int)( FastMath.Sin( 35 * frame ) * 4 );
						seb = appData.resField_.seb[ 27 ];
						frame = frame / 3 % seb.GetMaxFrame();

						paintX = x + offsetX;
						paintY = y - 2 - ( 9 + _offsetY ) + offsetY;

						boundRect = seb.GetBoundingRect( frame );
					}
					// Bounding rect is x, y, width, height, so the center is its midpoint offset
					// by the paint position.
					int centerX = paintX + boundRect[ 0 ] + boundRect[ 2 ] / 2;
					int centerY = paintY + boundRect[ 1 ] + boundRect[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					seb.DrawFrame( g, paintX, paintY, appData.resField_.img, 0 );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_FIELD_ARW ) {
				AppData appData = AppData.GetInstance();
				// Payload is int[]{x, y, frame}; the frame picks both the bounding rect and the
				// drawn frame.
				int[] objs = (int[])arg_;

				int alpha = 128 - 15 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					float scale = 2 + cnt * 0.3f;

					int camX = appData.frmField_.camX_;
					int camY = appData.frmField_.camY_;

					int viewX = FieldForm.VIEW_X;
					int viewY = FieldForm.VIEW_Y;

					int offsetX = viewX - camX;
					int offsetY = viewY - camY;

					Seb seb = appData.resField_.seb[ 10 ];

					int paintX = objs[ 0 ] + offsetX;
					int paintY = objs[ 1 ] + offsetY;

					short[] boundRect = seb.GetBoundingRect( objs[ 2 ] );

					int centerX = paintX + boundRect[ 0 ] + boundRect[ 2 ] / 2;
					int centerY = paintY + boundRect[ 1 ] + boundRect[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					seb.DrawFrame( g, paintX, paintY, appData.resField_.img, objs[ 2 ] );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_CARD ) {
				AppData appData = AppData.GetInstance();
				object[] objs = (object[])arg_;

				// Payload is {Card, FieldUnit}; the card draws at the position given to Init.
				game.Card card = (game.Card)objs[ 0 ];
				game.field.FieldUnit unit2 = (game.field.FieldUnit)objs[ 1 ];
				game.CommandBox cbox = game.CommandBox.GetInstance();
				int cboxMode = cbox.mode_;

				// Alpha falls 30 per step, so the card pulse lasts five steps: 128 at start, 8 at
				// step 4.
				int alpha = 128 - 15 * cnt * 2;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					// Scale grows 0.2 per step from normal size.
					float scale = 1 + cnt * 0.2f;

					Seb seb = appData.resField_.seb[ 10 ];

					int paintX = (int)x_;
					int paintY = (int)y_;
					int paintX2 = paintX + card.x_;
					int paintY2 = paintX + card.y_;
					// Scaling center is a fixed offset from the card's last paint position.
					int centerX = card.paintX_ + 16;
					int centerY = card.paintY_ + 25;

					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					card.Draw( g, (int)x_, (int)y_, unit2 );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_TARGET ) {
				AppData appData = AppData.GetInstance();
				object[] objs = (object[])arg_;

				game.field.BattleTarget target = (game.field.BattleTarget)objs[ 0 ];
				// pos is {x, y, width, height} of the target frame, which also gives the scaling
				// center.
				int[] pos = (int[])objs[ 1 ];

				int groupType = -1;
				for( int i = 0; i < target.showUnits_.Size(); i++ ) {
					game.field.FieldUnit unit2 = (game.field.FieldUnit)target.showUnits_.ElementAt( i );
					if( unit2 != null ) {
						groupType = unit2.GetGroupType();
						break;
					}
				}

				int alpha = 128 - 15 * cnt * 2;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					float scale = 1 + cnt * 0.2f;

					int centerX = pos[ 0 ] + pos[ 2 ] / 2;
					int centerY = pos[ 1 ] + pos[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					for( int i = 0; i < target.showUnits_.Size(); i++ ) {
						game.field.FieldUnit unit2 = (game.field.FieldUnit)target.showUnits_.ElementAt( i );
						if( unit2 != null ) {
							// Group type 0 draws the unit's status box twice, with 0 and then 1 as
							// the fourth argument; other types draw the fighter at its battle map
							// position.
							if( unit2.GetGroupType() == 0 ) {
								game.StatusBox sbox = unit2.GetStatusBox();
								sbox.Draw( g, 0, 0, 0, true, -1, false );
								sbox.Draw( g, 0, 0, 1, true, -1, false );
							} else {
								// Horizontal position is shifted by the negative camera X of the
								// second command view.
								int posX = (int)( 0 - appData.frmBattle_.commandView_[ 1 ].camera_[ 0 ] );
								int posY = 0;
								game.field.FieldGroup group = unit2.group_;
								int unitIndex2 = -1;
								for( int l = 0; l < group.units_.Length; l++ ) {
									if( group.units_[ l ] == unit2 ) {
										unitIndex2 = l;
										break;
									}
								}
								// A unit absent from its own group's list is skipped.
								if( unitIndex2 != -1 ) {
									int[] unitCell = appData.frmBattle_.unitCells_[ unitIndex2 ];
									int cellX = unitCell[ 0 ];
									int cellY = unitCell[ 1 ];

									game.Fighter fighter = appData.frmBattle_.GetRenderFighter( unit2 );
									int[] rect = appData.frmBattle_.GetBattleMapUnitPosition( unit2 );

									if( fighter.airplane_ != null ) {
										int[] rect2 = game.Fighter.GetRenderRect( fighter.GetShape().patterns_[ 1 ], 1, fighter.scale_ / 100f, 0, false );
										// Fighters with an airplane are mirrored horizontally
										// about the center of their render rect and drawn in local
										// coordinates; the pushed matrix is popped afterward.
										g.PushMatrix( Matrix.Scale( -1, 1, rect2[ 0 ] + rect2[ 2 ] / 2, rect2[ 1 ] + rect2[ 3 ] / 2 ) );
										int x = posX + rect[ 0 ];
										int y = posY + rect[ 1 ] - rect[ 2 ];
										g.BeginLocalCoordination( ref x, ref y );
										appData.DrawFighter( g, x, y, fighter, fighter.GetRenderFrame(), false );
										g.EndLocalCoordination();
										g.PopMatrix();
									} else {
										appData.DrawFighter( g, posX + rect[ 0 ], posY + rect[ 1 ] - rect[ 2 ], fighter, fighter.GetRenderFrame(), false );
									}
								}
							}
						}
					}

					appData.DrawTargetFrame( g, pos[ 0 ], pos[ 1 ], pos[ 2 ], pos[ 3 ], true, 0, true );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_TAB ) {
				AppData appData = AppData.GetInstance();
				int[] pos = (int[])arg_;

				// Tabs fade 20 per step from 180, lasting through step 8, and grow only 0.05 per
				// step.
				int alpha = 180 - 20 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					float scale = 1 + cnt * 0.05f;

					int centerX = pos[ 0 ] + pos[ 2 ] / 2;
					int centerY = pos[ 1 ] + pos[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					AppData.FillGradientRect( g, pos[ 0 ], pos[ 1 ], pos[ 2 ], pos[ 3 ], 251, 213, 104, 248, 246, 223, 0 );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_LOT_BTN ) {
				AppData appData = AppData.GetInstance();
				int[] pos = (int[])arg_;

				int alpha = 180 - 20 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					float scale = 1 + cnt * 0.05f;

					int centerX = pos[ 0 ] + pos[ 2 ] / 2;
					int centerY = pos[ 1 ] + pos[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( centerX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					// The lottery sprite is drawn centered on the rectangle's midpoint.
					appData.resLottery_.DrawSeb( g, centerX, centerY, 18, 1 );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			} else if( id_ == ID_GRADATION_BOX ) {
				int[] pos = (int[])arg_;

				int alpha = 160 - 18 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					// The box grows 0.025 per step about its center, with alpha falling 18 per
					// step from 160.
					float scale = 1 + cnt * 0.025f;
					float vscale = 1;

					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( 0, 0 );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( pos[ 0 ] * ratio + pos[ 2 ] / 2 * ratio ), surface_.GetY() + (int)( pos[ 1 ] * ratio + pos[ 3 ] / 2 * ratio ) );
					orgMat2.PostScale( vscale, vscale, surface_.GetX(), surface_.GetY() );
					orgMat2.PostTranslate( 0, 0 * ( 1 - vscale ) * ratio );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					FillRect3( g, pos[ 0 ], pos[ 1 ], pos[ 2 ], pos[ 3 ], Graphics.GetColorOfRGB( 188, 146, 119 ), Graphics.GetColorOfRGB( 255, 255, 255 ), Graphics.GetColorOfRGB( 220, 255, 91 ) );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}

				g.SetRenderMode( 0, 255, 0 );
			} else if( id_ == ID_PLANE ) {
				AppData appData = AppData.GetInstance();
				game.room.RoomObject obj = (game.room.RoomObject)arg_;

				if( var_ == null ) {
					var_ = new int[]{ obj.frame_, obj.count_ };
				}

				int alpha = 128 - 15 * cnt;
				if( alpha <= 0 ) {
					return;
				}

				Matrix orgMat = g.GetMatrix( null );
				try {
					// Plane effects start at normal size, unlike room objects, and grow 0.2 per
					// step.
					float scale = 1 + cnt * 0.2f;

					int scene = obj.scene_;
					int camX = appData.frmGame_.cam_[ scene ][ 0 ];
					int camY = appData.frmGame_.cam_[ scene ][ 1 ];

					int viewX = GameForm.VIEW_X;
					int viewY = GameForm.VIEW_Y;

					int offsetX = viewX - camX;
					int offsetY = viewY - camY * 100 / obj.scroll_;

					Seb seb = obj.GetSeb();
					int paintX = obj.GetX() + offsetX;
					int paintY = obj.GetY() - obj.GetH() + offsetY;

					game.Airplane plane = obj.GetPlane();
					// Vertical center comes from the airplane's render rect; horizontal center is
					// the paint X.
					int[] boundRect = game.Fighter.GetRenderRect( plane.GetShapePattern( 0 ), 2, 1, 0, false );
					int centerY = paintY + boundRect[ 1 ] + boundRect[ 3 ] / 2;
					Matrix orgMat2 = new Matrix();
					orgMat2.PostScale( ratio, ratio, 0, 0 );
					orgMat2.PostTranslate( surface_.GetX(), surface_.GetY() );
					orgMat2.PostScale( scale, scale, surface_.GetX() + (int)( paintX * ratio ), surface_.GetY() + (int)( centerY * ratio ) );
					g.SetMatrix( orgMat2 );
					g.SetRenderMode( 1, alpha, 255 - alpha );
					this.DrawRoomObject( g, obj );
					scene = obj.scene_;
					viewX = GameForm.VIEW_X;
					viewY = GameForm.VIEW_Y;
					camX = appData.frmGame_.cam_[ scene ][ 0 ];
					camY = appData.frmGame_.cam_[ scene ][ 1 ];
					offsetX = viewX - camX;
					offsetY = viewY - camY * 100 / obj.scroll_;
					seb = obj.GetSeb();
					paintX = obj.GetX() + offsetX;
					paintY = obj.GetY() - obj.GetH() + offsetY;
					// The airplane draws over the room object at the object's paint position.
					appData.DrawAirplane( g, paintX, paintY, 0, 2, plane, 0, null, 3, 100, false, 0, false );
					g.SetRenderMode( 0, 255, 0 );
				}
				finally {
					g.SetMatrix( orgMat );
				}
			}
		}

		/// <summary>
		/// Reads var_, so it may only run after Draw has stored the snapshot, as the room-object
		/// and plane kinds do.
		/// </summary>
		public void DrawRoomObject( Graphics g, game.room.RoomObject obj ) {
			AppData appData = AppData.GetInstance();

			// Objects passing Check(10) draw nothing.
			if( obj.Check( 10 ) ) {
				return;
			}

			int frame = ( (int[])var_ )[ 0 ];
			int count = ( (int[])var_ )[ 1 ];

			// オブジェクトの描画
			int scene = obj.scene_;
			int viewX = GameForm.VIEW_X;
			int viewY = GameForm.VIEW_Y;
			int camX = appData.frmGame_.cam_[ scene ][ 0 ];
			int camY = appData.frmGame_.cam_[ scene ][ 1 ];
			int offsetX = viewX - camX;
			int offsetY = viewY - camY * 100 / obj.scroll_;

			Seb seb = obj.GetSeb();
			int paintX = obj.GetX() + offsetX;
			int paintY = obj.GetY() - obj.GetH() + offsetY;

			int paintWidth = 23;
			int paintHead = -1;

			// Some character ids get an extra sprite; ids 4, 15 and 19 clear seb so no body is
			// drawn after it.
			if( obj.type_ == 8 ) {
				data.Character chara = obj.GetChara();
				if( chara.id_ == 11 ) {
					appData.resGame_.DrawSeb( g, paintX - 8, paintY - 2, 44, 0 );
				} else if( chara.id_ == 14 ) {
					appData.resPub_.DrawSeb( g, paintX - 9, paintY - 6, 7, 0 );
				} else if( chara.id_ == 10 ) {
					// count/25%2 alternates frame 0 and 1 every 25 counts; the other sprites
					// switch every 10.
					appData.resPub_.DrawSeb( g, paintX - 1, paintY - 5, 31, count / 25 % 2 );
				} else if( chara.id_ == 4 ) {
					appData.resPub_.DrawSeb( g, paintX, paintY - 4, 33, count / 10 % 2 );
					seb = null;
				} else if( chara.id_ == 15 ) {
					appData.resPub_.DrawSeb( g, paintX, paintY, 32, count / 10 % 2 );
					seb = null;
				} else if( chara.id_ == 19 ) {
					appData.resPub_.DrawSeb( g, paintX, paintY, 34, count / 10 % 2 );
					seb = null;
				}
			}

			if( obj.type_ == 21 ) {
				appData.resPub_.DrawSeb( g, paintX, paintY, 39, count / 10 % 2 );
				seb = null;
			}

			if( obj.type_ == 22 ) {
				appData.resPub_.DrawSeb( g, paintX, paintY, 41, count / 10 % 2 );
				seb = null;
			}

			if( obj.data_ != null ) {
				// Type-3 data with seb still set draws a resident when the character has a talk
				// id, otherwise a human.
				if( obj.data_.type_ == 3 && seb != null ) {
					data.Character chara = obj.data_.GetChara();
					if( chara.talk_ != -1 ) {
						appData.DrawResident( g, paintX, paintY, obj.seb_, frame, obj.GetChara() );
					} else {
						appData.DrawHuman( g, paintX, paintY, obj.seb_, frame, obj.GetChara(), 0, 0, -1 );
					}
				}
			}
		}

		/// <summary>
		/// Draws two nested outlines and a fill: a 20x10 box gives outlines of 19x9 at the corner
		/// and 17x7 one pixel in, and a 16x6 fill two pixels in.
		/// </summary>
		public static void FillRect3( Graphics g, float x, float y, float width, float height, int color1, int color2, int color3 ) {
			g.SetColor( color1 );
			g.DrawRect( x, y, width - 1, height - 1 );
			g.SetColor( color2 );
			g.DrawRect( x + 1, y + 1, width - 3, height - 3 );
			g.SetColor( color3 );
			g.FillRect( x + 2, y + 2, width - 4, height - 4 );
		}
	}
}
