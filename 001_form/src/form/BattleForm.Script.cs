/*
 * Drives the battle's scripted presentation one step per call. scriptGroups_ holds groups that run
 * one after another; each group holds queues of ScriptObject entries that advance side by side,
 * and each queue runs its entries in order. For the front entry of each queue the method
 * dispatches on its id, which lets it tween fighter rotation or speed, move or retarget cameras,
 * fire shots, swap viewports for passive scenes, post messages and effects, roll enchantments and
 * close the battle. An entry that finishes is removed and the next one in its queue runs in the
 * same call, while an entry that must wait raises its frame_ counter and holds its queue until the
 * next call. Many entries append follow-up entries to the queue they run in, so one entry can
 * unfold into a whole sequence, and the passive setup entry can clear every group and return early
 * into BattleMode.
 */
using System;

using java.lang;
using java.util;

using bririlin.unity.graph;
using bririlin.unity.math;

using data;

using game;
using game.field;

using main;

namespace form {
    public partial class BattleForm : MyFormBase {
        // スクリプトを処理
        private void Script(){
            // A group is finished only when all its queues are empty. The loop then drops it and
            // starts the next group in the same call, so back-to-back groups made of instant
            // entries all resolve in one pass.
            while( this.scriptGroups_ != null && this.scriptGroups_.Size() > 0 ){
                // Only the front group is run; groups queued behind it wait until it has emptied.
                ScriptGroup sg = (ScriptGroup)this.scriptGroups_.FirstElement();
                // Queues are walked from the last index down, so removing an emptied queue at
                // index n does not shift the queues not yet visited this call.
                for( int n = sg.scripts_.Size()-1; n >= 0; n-- ){
                    Vector scripts = (Vector)sg.scripts_.ElementAt( n ) ;
                    // Entries that finish immediately are consumed in this loop; the first one
                    // that needs more frames breaks out and parks the queue for the next call.
                    while( scripts.Size() > 0 ){
                        ScriptObject so = (ScriptObject)scripts.FirstElement() ;
                        Fighter fighter = null ;
                        // The unit's fighter is fetched before dispatch because most branches act
                        // on it. Entries without a unit leave it null, so branches that use
                        // fighter rely on unit_ being set; SCR_STATE_CHANGE takes its fighter from
                        // objects_[0] instead.
                        if( so.unit_ != null ){
                            fighter = so.unit_.fighter_ ;
                            // Position, height, speed and rotation are captured only on frame 0.
                            // The easing branches below then tween from where the fighter stood
                            // when the entry started, not from the value they wrote on the
                            // previous frame.
                            if( so.frame_ == 0 ){
                                so.beginUnitX_ = fighter.x_ ;
                                so.beginUnitY_ = fighter.y_ ;
                                so.beginUnitH_ = fighter.h_ ;
                                so.beginUnitSpeed_ = fighter.speed_ ;
                                so.beginUnitRotate_ = fighter.rotate_ ;
                            }
                        }
                        bool exit = false ;
                        // frame_ is raised only when an entry does not exit. A wait of length 5
                        // therefore fails the test on frames 0 to 4, blocks its queue for five
                        // calls, and is removed on the sixth, where the next entry also runs.
                        if( so.id_ == ScriptObject.SCR_WAIT ){
                            if( so.frame_ >= so.length_ ){
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_ROTATE ){
                            // Rotation is tweened from the captured start toward values_[0] over
                            // length_ frames. The exit test uses the same frame, so the tween is
                            // written once more on the frame the entry ends.
                            so.unit_.fighter_.rotate_ = Graph.Easing( so.beginUnitRotate_, so.values_[0], so.length_, so.frame_, 0 ) ;
                            if( so.frame_ >= so.length_ ){
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_SPEED ){
                            // Speed follows the same pattern as rotation, easing from the captured
                            // start speed toward values_[0].
                            so.unit_.fighter_.speed_ = Graph.Easing( so.beginUnitSpeed_, so.values_[0], so.length_, so.frame_, 0 ) ;
                            if( so.frame_ >= so.length_ ){
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_USE_PARTS || so.id_ == ScriptObject.SCR_USE_SKILL || so.id_ == ScriptObject.SCR_USE_CACT ){
                            SkillData skill = null ;
                            Parts parts = null ;
                            int[] caction = null ;
                            ItemData item = null ;
                            if( so.id_ == ScriptObject.SCR_USE_PARTS ){
                                parts = (Parts)so.objects_[ 0 ] ;
                            } else if( so.id_ == ScriptObject.SCR_USE_CACT ){
                                // For a creature action, objects_[0] holds a JInteger index into
                                // the fighter's creature actionData_ table.
                                caction = fighter.creature_.actionData_[ ((JInteger)so.objects_[ 0 ]).IntValue() ] ;
                            } else if( so.id_ == ScriptObject.SCR_USE_SKILL ){
                                // Skill entries carry skill, parts, creature-action index and item
                                // at objects_ 0 to 3. The action row is looked up only when the
                                // fighter has a creature.
                                skill = (SkillData)so.objects_[ 0 ] ;
                                parts = (Parts)so.objects_[ 1 ] ;
                                item = (ItemData)so.objects_[ 3 ] ;
                                if( fighter.creature_ != null ){
                                    caction = fighter.creature_.actionData_[ ((JInteger)so.objects_[ 2 ]).IntValue() ] ;
                                }
                            }
                            // values_[3] equal to 1 selects the immediate path below, which fires
                            // every queued shot at once and finishes in one frame. Any other value
                            // plays the shot script frame by frame through ExecuteShotScript.
                            bool ret = so.values_[ 3 ] == 1 ;
                            if( so.frame_ == 0 ){
                                // MakeShotScript fills fighter.shotScriptGroup_ for this action,
                                // and both the immediate path and ExecuteShotScript read from it.
                                fighter.MakeShotScript( actTarget_, skill, parts, caction ) ;
                                // fukidashi holds one weight per speech-bubble kind. Weights are
                                // summed over all targets here and averaged afterwards.
                                int[] fukidashi = new int[ AppData.FUKIDASHI_END ] ;
                                // Bubble weights are built only for group type 0 units or when an
                                // arena team is set, and only when parts are used; otherwise every
                                // weight stays 0.
                                if( fighter.unit_.GetGroupType() == 0 || apdat_.battleArenaTeam_ != null ){
                                    if( parts != null ){
                                        int action = parts.GetCategoryId() ;
                                        // Each target adds to the weights, so they stay sums until
                                        // they are divided by the target count below.
                                        for( int i = 0 ; i < actTarget_.Length ; i++ ){
                                            Fighter target = actTarget_[ i ].fighter_ ;
                                            int rand1 = 0 ;
                                            if( parts != null ){
                                                rand1 = fighter.airplane_.GetArmsBonus( parts ) ;
                                            }
                                            // Both sides record the action before the hit
                                            // calculations. The target gets the shooter as the
                                            // other party and a last argument of 2; the shooter
                                            // gets the target and 1.
                                            target.SetActionInfo( null, -1, null, null, -1, fighter, action, 2 ) ;
                                            fighter.SetActionInfo( parts, action, caction, skill, fighter.GetUseAuraLevel( 2 ), target, -1, 1 ) ;
                                            // The parts category sets fixed base weights.
                                            // Categories 20 and 21 add 100 to two kinds, 22 and 24
                                            // add to four kinds, and 23 adds to three; any other
                                            // category adds nothing here.
                                            if( action == 20 || action == 21 ){
                                                fukidashi[ AppData.FUKIDASHI_HASSYA ] += 100 ;
                                                fukidashi[ AppData.FUKIDASHI_ATARE ] += 100 ;
                                            } else if( action == 22 || action == 24 ){
                                                fukidashi[ AppData.FUKIDASHI_HASSYA ] += 100 ;
                                                fukidashi[ AppData.FUKIDASHI_ATARE ] += 25 ;
                                                fukidashi[ AppData.FUKIDASHI_FIRE ] += 100 ;
                                                fukidashi[ AppData.FUKIDASHI_POCHI ] += 50 ;
                                            } else if( action == 23 ){
                                                fukidashi[ AppData.FUKIDASHI_ATARE ] += 50 ;
                                                fukidashi[ AppData.FUKIDASHI_TOUKA ] += 100 ;
                                                fukidashi[ AppData.FUKIDASHI_POCHI ] += 100 ;
                                            }
                                            // The attack attribute and hit power feed the target's
                                            // hit ratio, computed against the current battle
                                            // target.
                                            int attr = Fighter.GetAttackAttribute( parts, caction, skill ) ;
                                            int[] hp = fighter.GetHitPower( target, parts, caction, card_ ) ;
                                            // The hit ratio drives two weights. Below 50, one kind
                                            // grows as the ratio falls; above 80 (see below),
                                            // another kind grows as the ratio rises.
                                            int hitratio = target.GetHitRatio( fighter, hp[ 0 ], hp[ 1 ], attr, battleTarget_ ) ;
                                            if( hitratio < 50 ){
                                                // At a ratio of 0 the eased weight starts at 300,
                                                // and it reaches 100 when the ratio gets to 50.
                                                fukidashi[ AppData.FUKIDASHI_ATATTE ] += Graph.Easing( 300, 100, 50, hitratio, 0 ) ;
                                            }
                                            // Above 80% hit chance the bubble weight runs from 50
                                            // at 80 up to 150 once hitratio - 80 reaches
                                            // 20.
                                            if( hitratio > 80 ){
                                                fukidashi[ AppData.FUKIDASHI_OSOI ] += Graph.Easing(50, 150, 20, hitratio - 80, 0 ) ;
                                            }
                                            // now and max describe the remaining health used for
                                            // the finishing weight. If the target has an airplane
                                            // and status_[0] is positive, now is set to max, so no
                                            // finishing weight is added. Airplane durability
                                            // stands in only when status_[0] is 0 or less.
                                            int now = target.status_[ 0 ] ;
                                            int max = target.GetStatusLimit( 0 )[ 1 ] ;
                                            if( target.airplane_ != null ){
                                                if( target.status_[ 0 ] <= 0 ){
                                                    now = target.airplane_.durability_ ;
                                                    max = target.airplane_.GetDurabilityMax( false ) ;
                                                } else {
                                                    now = max ;
                                                }
                                            }
                                            // A finishing weight is added only when now is under
                                            // half of max; for example, max 200 needs now below
                                            // 100.
                                            if( now < max * 50 / 100 ){
                                                int power = fighter.GetAttackPower( target, parts, caction, null ) ;
                                                int damage = target.GetAttackDamage( fighter, power, attr, fighter.GetStatus( 9 ), rand1, false ) ;
                                                // Expected damage is the per-bullet damage times the
                                                // bullet count, and a skill scales that count in
                                                // tenths. For example, 4 bullets with a shot number
                                                // of 15 give 4 * 15 / 10 = 6.
                                                int shotnum = parts.GetData().GetBulletTotal() ;
                                                if( skill != null && skill.GetShotNum( fighter ) != -1 ){
                                                    shotnum = shotnum * skill.GetShotNum( fighter ) / 10 ;
                                                }
                                                damage *= shotnum ;
                                                // The weight eases from 0 up to 400 as a third of
                                                // the expected damage approaches the remaining value
                                                // now. With now at 90, a total of 270 puts damage /
                                                // 3 at 90, the full length, giving 400.
                                                fukidashi[ AppData.FUKIDASHI_TODOME ] += Graph.Easing( 0, 400, now, damage / 3, 0 ) ;
                                            }
                                        }
                                    }
                                }
                                // Integer division averages each weight over the targets (300
                                // summed over two targets gives 150), and fukidashiMax keeps the
                                // largest average.
                                int fukidashiMax = 0 ;
                                for( int i = 0 ; i < fukidashi.Length ; i++ ){
                                    fukidashi[ i ] /= actTarget_.Length ;
                                    if( fukidashiMax < fukidashi[ i ] ){
                                        fukidashiMax = fukidashi[ i ] ;
                                    }
                                }
                                // The chance of showing any bubble at all grows with the strongest
                                // weight above 100, starting from 60 percent.
                                int fheight = Graph.Easing( 60, 100, 100, fukidashiMax - 100, 0 ) ;
                                // Util.Random(100) is compared against fheight, so at a strongest
                                // weight of exactly 100 the threshold is 60.
                                if( Util.Random( 100 ) < fheight ){
                                    for( int i = 0 ; i < fukidashi.Length ; i++ ){
                                        // Kinds below half the strongest weight are zeroed so only
                                        // close rivals stay in the draw; with a maximum of 150,
                                        // anything under 75 drops out.
                                        if( fukidashi[ i ] < fukidashiMax / 2 ){
                                            fukidashi[ i ] = 0 ;
                                        }
                                    }
                                    // RandomChoice picks an index from the remaining weights, and
                                    // a result of -1 shows no bubble.
                                    int pick = Util.RandomChoice( fukidashi ) ;
                                    if( pick != -1 ){
                                        fighter.unit_.SetFukidashi( pick ) ;
                                    }
                                }
                            }
                            if( ret ){
                                // shotScriptGroup_ holds arrays of Vectors whose entries pair an
                                // int parameter array with an argument array. Only entries whose
                                // first parameter is 2 are fired here, straight through Shot, with
                                // the target taken from the argument's FieldUnit or null when
                                // there is none.
                                for( int i = 0 ; i < fighter.shotScriptGroup_.Size() ; i++ ){
                                    Vector[] wall = (Vector[])fighter.shotScriptGroup_.ElementAt( i ) ;
                                    for( int j = 0 ; j < wall.Length ; j++ ){
                                        for( int k = 0 ; k < wall[ j ].Size() ; k++ ){
                                            object[] os = (object[])wall[ j ].ElementAt( k ) ;
                                            int[] value = (int[])os[ 0 ] ;
                                            object[] arg = (object[])os[ 1 ] ;
                                            if( value[ 0 ] == 2 ){
                                                FieldUnit f = arg == null ? null : (FieldUnit)arg[ 0 ] ;
                                                Fighter target = f == null ? null : f.fighter_ ;
                                                fighter.Shot( target, new Fighter[]{ target }, skill, parts, value[ 3 ], value[ 4 ], value[ 1 ], value[ 5 ], value[ 6 ], value[ 7 ], value[ 8 ], value[ 9 ], 0, value[ 10 ] ) ;
                                            }
                                        }
                                    }
                                }
                                // The queued shot script is cleared so nothing replays it after
                                // the immediate firing.
                                fighter.shotScriptGroup_.RemoveAllElements() ;
                                // Every bullet in the shared list is switched into its hit state
                                // now. hitFrame_ is pushed back by 100, land collision and the
                                // view are dropped, and one hit point per target is stored in
                                // hitStruckOffset_, which SCR_PASSIVE_FAST later starts bullets
                                // from.
                                for( int i = 0 ; i < apdat_.bullets_.Size() ; i++ ){
                                    Bullet b = (Bullet)apdat_.bullets_.ElementAt( i ) ;
                                    b.hitFrame_ += 100 ;
                                    b.collisionLand_ = false ;
                                    b.view_ = null ;
                                    b.ChangeState( 2 ) ;
                                    // One row of four floats is made per target, matching the four
                                    // values GetEffectPosition returns.
                                    b.hitStruckOffset_ = JTool.MakeArray< float[][] >( new int[]{ b.targets_.Length, 4 } ) ;
                                    for( int j = 0 ; j < b.targets_.Length ; j++ ){
                                        FieldUnit u = b.targets_[ j ].unit_ ;
                                        int[] e = GetEffectPosition( u ) ;
                                        b.hitStruckOffset_[ j ][ 0 ] = (float)e[ 0 ] ;
                                        b.hitStruckOffset_[ j ][ 1 ] = (float)e[ 1 ] ;
                                        b.hitStruckOffset_[ j ][ 2 ] = (float)e[ 2 ] ;
                                        b.hitStruckOffset_[ j ][ 3 ] = (float)e[ 3 ] ;
                                        Fighter render = GetRenderFighter( u ) ;
                                        int w = 0 ;
                                        int h = 0 ;
                                        // A drawn unit spreads hits over a quarter of its render
                                        // rectangle each way. An undrawn unit uses its status box
                                        // at a third of the width and a quarter of the height, and
                                        // its base point is raised by that height first.
                                        if( CheckRenderUnit( u ) ){
                                            int[] r = render.GetRenderRect() ;
                                            w = r[ 2 ] / 4 ;
                                            h = r[ 3 ] / 4 ;
                                        } else {
                                            StatusBox box = apdat_.statusBox_[ 0 ] ;
                                            w = box.GetWidth() / 3 ;
                                            h = box.GetHeight() / 4 ;
                                            b.hitStruckOffset_[ j ][ 2 ] -= h ;
                                        }
                                        // Jitter adds -w plus Util.Random(w * 2), centring the
                                        // spread on the effect point; the guards skip the random
                                        // call when a size is 0.
                                        if( w > 0 ){
                                            b.hitStruckOffset_[ j ][ 0 ] += -w + Util.Random( w * 2 ) ;
                                        }
                                        if( h > 0 ){
                                            b.hitStruckOffset_[ j ][ 2 ] += -h + Util.Random( h * 2 ) ;
                                        }
                                    }
                                }
                                exit = true ;
                            } else {
                                // ExecuteShotScript advances the shot script at so.frame_ and
                                // returns true when it is done, which ends the entry.
                                exit = fighter.ExecuteShotScript( skill, parts, caction, so.frame_ ) ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_CAMERA_AT ){
                            // The camera target is values_[0..2], offset by the unit's x, y and
                            // base height when a unit is given. Each axis eases from the unit
                            // position captured on frame 0, with values_[3] as the easing
                            // parameter.
                            Viewport v = (Viewport)so.objects_[ 0 ] ;
                            float vx = so.values_[ 0 ], vy = so.values_[ 1 ], vh = so.values_[ 2 ] ;
                            if( so.unit_ != null ){
                                vx += so.unit_.fighter_.x_ ;
                                vy += so.unit_.fighter_.y_ ;
                                vh += so.unit_.fighter_.baseH_ ;
                            }
                            vx = Graph.Easing( so.beginUnitX_, vx, so.length_, so.frame_, so.values_[ 3 ] ) ;
                            vy = Graph.Easing( so.beginUnitY_, vy, so.length_, so.frame_, so.values_[ 3 ] ) ;
                            vh = Graph.Easing( so.beginUnitH_, vh, so.length_, so.frame_, so.values_[ 3 ] ) ;
                            v.SetCamera( vx, vy, vh ) ;
                            exit = so.frame_ >= so.length_ ;
                        } else if( so.id_ == ScriptObject.SCR_CAMERA_FOLLOW ){
                            Viewport v = (Viewport)so.objects_[ 0 ] ;
                            // The viewport follows the unit's fighter, or nothing when there is no
                            // unit, using offsets values_[0..2] and a fourth setting eased from
                            // values_[3] to values_[4] across the entry.
                            v.SetCameraFollow(
                                so.unit_ != null ? so.unit_.fighter_ : null,
                                so.values_[ 0 ],
                                so.values_[ 1 ],
                                so.values_[ 2 ],
                                Graph.Easing( so.values_[ 3 ], so.values_[ 4 ], so.length_, so.frame_, 0 )
                            ) ;
                            // Both camera entries end on the frame where frame_ reaches length_.
                            exit = so.frame_ >= so.length_ ;
                        } else if( so.id_ == ScriptObject.SCR_CAMERA_FOLLOW_BULLET ){
                            Viewport v = (Viewport)so.objects_[ 0 ] ;
                            Bullet bullet = null ;
                            // The search runs from the end of the bullet list, so the most
                            // recently added bullet shown in this viewport is the one followed.
                            for( int i = apdat_.bullets_.Size() - 1 ; i >= 0 ; i-- ){
                                Bullet b = (Bullet)apdat_.bullets_.ElementAt( i ) ;
                                if( b.view_ == v ){
                                    bullet = b ;
                                    break ;
                                }
                            }
                            BulletData data = null ;
                            if( bullet != null ){
                                data = bullet.data_ ;
                            }
                            // Bullets whose data passes Check(4) get a fixed short shot: the entry
                            // ends after five frames or as soon as the bullet is gone, and the
                            // camera is not moved.
                            if( data != null && data.Check( 4 ) ){
                                exit = ( so.frame_ >= 5 || bullet == null ) ;
                            } else {
                                int traject = 0 ;
                                if( bullet != null ){
                                    traject = bullet.GetTraject() ;
                                }
                                // A length of -1 means one is picked from the trajectory on the
                                // first frame a bullet with data is found: 30 for trajectory 2, 20
                                // for 1, 3, 4 and 6, and otherwise 15. The length is halved when
                                // the shooter's area is not 2, so trajectory 2 from such a shooter
                                // gets 15.
                                if( data != null && so.length_ == -1 ){
                                    if( traject == 2 ){
                                        so.length_ = 30 ;
                                    } else if( traject == 1 ){
                                        so.length_ = 20 ;
                                    } else if( traject == 6 ){
                                        so.length_ = 20 ;
                                    } else if( traject == 3 ){
                                        so.length_ = 20 ;
                                    } else if( traject == 4 ){
                                        so.length_ = 20 ;
                                    } else {
                                        so.length_ = 15 ;
                                    }
                                    if( bullet.from_.GetArea() != 2 ){
                                        so.length_ /= 2 ;
                                    }
                                }
                                // Trajectories 1 and 6 only get a length and never move the
                                // camera. speedup is the divisor that pulls camera y toward the
                                // bullet's y; it eases from 1 to 8, or from 2 to 20 for trajectory
                                // 2, so the pull weakens over the shot.
                                if( bullet != null && so.length_ != -1 && traject != 1 && traject != 6 ){
                                    float speedup = Graph.Easing( 1f, 8f, so.length_, so.frame_, -40f ) ;
                                    if( traject == 2 ){
                                        speedup = Graph.Easing( 2f, 20f, so.length_, so.frame_, -80f ) ;
                                    }
                                    float[] av = bullet.advanceVector_ ;
                                    // values_[0] latches the camera speed. While it is 0 the
                                    // camera holds until the bullet reaches it, which is tested by
                                    // the dot product of the bullet's advance direction (x and
                                    // height parts) with the vector from the camera's next
                                    // position to the bullet being zero or more.
                                    if( so.values_[ 0 ] == 0 ){
                                        float[] nextpos = v.GetNextCameraPosition() ;
                                        // The next camera height is lifted to the viewport's
                                        // minimum altitude before the test, matching the floor the
                                        // camera itself is raised to once the speed latches.
                                        nextpos[ 2 ] = AppData.ClampMin( nextpos[ 2 ], v.GetAltitudeMin() ) ;
                                        float dot = KairoMath.DotProduct( av[ 0 ], av[ 2 ], bullet.x_ - nextpos[ 0 ], bullet.baseH_ - nextpos[ 2 ] ) ;
                                        if( dot >= 0 ){
                                            // The speed latches at the bullet's top speed, and the
                                            // camera's current height is also raised to the
                                            // minimum altitude.
                                            so.values_[ 0 ] = (int)( bullet.speedMax_ ) ;
                                            if( v.camera_[ 2 ] < v.GetAltitudeMin() ){
                                                v.camera_[ 2 ] = v.GetAltitudeMin() ;
                                            }
                                        }
                                    }
                                    // The camera then moves along the bullet's advance vector at a
                                    // speed eased from the latched value toward
                                    // AppData.ClampMax(10, latched value). That speed is divided
                                    // by 2.5 for trajectory 3, or by 2 when the shooter's area is
                                    // not 2.
                                    if( so.values_[ 0 ] != 0 ){
                                        float speed1 = so.values_[ 0 ] ;
                                        float speed2 = AppData.ClampMax( 10, so.values_[ 0 ] ) ;
                                        float speed = Graph.Easing( speed1, speed2, so.length_, so.frame_, -40f ) ;
                                        if( traject == 3 ){
                                            speed /= 2.5f ;
                                        } else if( bullet.from_.GetArea() != 2 ){
                                            speed /= 2.0f ;
                                        }
                                        v.AddCamera( av[ 0 ] * speed, ( bullet.y_ - v.camera_[ 1 ] ) / speedup, av[ 2 ] * speed ) ;
                                    }
                                }
                                // When the length is still -1, no bullet data was found and frame_
                                // >= -1 always holds, so the entry ends at once. A length of 0
                                // ends the entry only when the bullet is gone.
                                exit = ( so.length_ != 0 && so.frame_ >= so.length_ ) || bullet == null ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_VIEW_CHANGE ){
                            // values_[0] indexes passiveActionGroups_; the passive setup entry
                            // queues one view change per group.
                            int action = so.values_[ 0 ] ;
                            PassiveActionGroup group = (PassiveActionGroup)passiveActionGroups_.ElementAt( action ) ;
                            // When the only target is the acting unit itself, no view change is
                            // needed and the entry ends at once.
                            if( actTarget_.Length == 1 && actUnit_ == actTarget_[ 0 ] ){
                                exit = true ;
                            } else {
                                if( so.frame_ == 0 ){
                                    // viewChange_ exposes the running entry to the rest of the
                                    // form while the transition is in progress, and it is cleared
                                    // again when the entry exits.
                                    viewChange_ = so ;
                                }
                                // Viewports are rebuilt at the midpoint and the fade-in takes the
                                // other half: a length of 20 switches at frame 10 and fades in
                                // over 10 frames. The image buffer is disposed once the switch is
                                // made.
                                if( so.frame_ == so.length_ / 2 ){
                                    ResetAllViewport() ;
                                    for( int i = 0 ; i < group.units_.Length ; i++ ){
                                        AddUnit( group.units_[ i ], false ) ;
                                    }
                                    UpdateViewportPosition() ;
                                    StartBattleViewport( group ) ;
                                    UpdateAura() ;
                                    viewChangeFadeIn_ = true ;
                                    viewChangeFadeInFrame_ = 0 ;
                                    viewChangeFadeInLength_ = so.length_ / 2 ;
                                    exit = true ;
                                }
                                if( exit ){
                                    if( imgBuffer_ != null ){
                                        imgBuffer_.Dispose() ;
                                    }
                                    imgBuffer_ = null ;
                                }
                            }
                            if( exit ){
                                viewChange_ = null ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_PASSIVE ){
                            int action = so.values_[ 0 ] ;
                            // An action of -1 is the setup entry. It prepares the passive scene,
                            // then queues a view change and a playback entry for each passive
                            // action group, in group order.
                            if( action == -1 ){
                                bool has = InitPassiveScene() ;
                                // When there is nothing to play, all script groups and bullets are
                                // dropped, the active unit's camera is snapped onto its fighter,
                                // and battle mode is entered again. The return is required because
                                // the group being run has just been removed.
                                if( !has ){
                                    scriptGroups_.RemoveAllElements() ;
                                    apdat_.bullets_.RemoveAllElements() ;
                                    SetActiveUnit( actUnit_ ) ;
                                    Viewport vport = activeUnit_.view_ ;
                                    Fighter activeFighter = activeUnit_.fighter_ ;
                                    vport.camera_[ 0 ] = activeFighter.x_ ;
                                    vport.camera_[ 1 ] = activeFighter.y_ ;
                                    vport.camera_[ 2 ] = activeFighter.baseH_ ;
                                    BattleMode( actUnit_, battleTarget_, battleTarget_.card_, true, true ) ;
                                    return ;
                                }
                                for( int i = 0 ; i < passiveActionGroups_.Size() ; i++ ){
                                    // Each view change is paired with the playback of the same
                                    // group index, so the groups are shown one after another in
                                    // this queue.
                                    scripts.AddElement( ScriptObject.ViewChange( i ) ) ;
                                    scripts.AddElement( ScriptObject.Passive( i ) ) ;
                                }
                                exit = true ;
                            } else {
                                exit = true ;
                                // On the first frame, every target records the acting unit as the
                                // other party, together with the battle target's arms category.
                                if( so.frame_ == 0 ){
                                    for( int i = 0 ; i < actTarget_.Length ; i++ ){
                                        actTarget_[ i ].fighter_.SetActionInfo( null, -1, null, null, -1, actUnit_.fighter_, battleTarget_.GetArmsCategory(), 2 ) ;
                                    }
                                }
                                PassiveActionGroup group = (PassiveActionGroup)passiveActionGroups_.ElementAt( action ) ;
                                for( int i = 0 ; i < group.actions_.Size() ; i++ ){
                                    PassiveAction p = (PassiveAction)group.actions_.ElementAt( i ) ;
                                    // Each passive action whose fighter is in state 2 checks Crash
                                    // every frame. A crash cuts the action's length to the frames
                                    // played since its begin wait and sets no end wait; otherwise
                                    // the end wait is held at 1000. PassiveUpdate then drives the
                                    // fighter for this frame.
                                    if( p.unit_ != null && p.unit_.fighter_ != null ){
                                        Fighter f = p.unit_.fighter_ ;
                                        if( f.state_ == 2 ){
                                            if( f.Crash() ){
                                                int endWait = 0 ;
                                                p.length_ = so.frame_ - p.beginWait_ ;
                                                p.endWait_ = endWait ;
                                            } else {
                                                p.endWait_ = 1000 ;
                                            }
                                        }
                                        PassiveUpdate( f, p, so.frame_ ) ;
                                    }
                                }
                                // Only visible viewports get the passive camera for this frame.
                                for( int i = 0 ; i < apdat_.viewportList_.Size() ; i++ ){
                                    Viewport vport = (Viewport)apdat_.viewportList_.ElementAt( i ) ;
                                    if( vport.visible_ ){
                                        PassiveCamera( vport, so.frame_ ) ;
                                    }
                                }
                                // The group ends only when frame_ has reached every action's total
                                // length, so the longest action decides the duration.
                                exit = true ;
                                for( int i = 0 ; i < group.actions_.Size() ; i++ ){
                                    PassiveAction p = (PassiveAction)group.actions_.ElementAt( i ) ;
                                    if( so.frame_ < p.GetTotalLength() ){
                                        exit = false ;
                                    }
                                }
                            }
                        } else if( so.id_ == ScriptObject.SCR_PASSIVE_FAST ){
                            // The fast variant does all its setup on frame 0 and then only waits
                            // for the bullet list to empty, leaving the flight to the bullets.
                            if( so.frame_ == 0 ){
                                InitPassiveScene( true ) ;
                                Vector targetList = new Vector() ;
                                Vector bulletList = new Vector() ;
                                int barragecntmax = 0 ;
                                // Bullets are bucketed by target in first-seen order, and
                                // barragecntmax keeps the size of the largest bucket.
                                for( int i = 0 ; i < apdat_.bullets_.Size() ; i++ ){
                                    Bullet b = (Bullet)apdat_.bullets_.ElementAt( i ) ;
                                    int index = targetList.IndexOf( b.target_ ) ;
                                    if( index == -1 ){
                                        targetList.AddElement( b.target_ ) ;
                                        bulletList.AddElement( new Vector() ) ;
                                        index = bulletList.Size() - 1 ;
                                    }
                                    Vector bg = (Vector)bulletList.ElementAt( index ) ;
                                    bg.AddElement( b ) ;
                                    if( barragecntmax < bg.Size() ){
                                        barragecntmax = bg.Size() ;
                                    }
                                }
                                // Small barrages are spaced wider: with fewer than 6 bullets on
                                // any one target each is 8 frames apart, otherwise 4. The fifth
                                // bullet (j = 4) of a small barrage thus hits at 5 + 4 * 8 = 37.
                                int barrageoffset = 1 ;
                                if( barragecntmax < 6 ){
                                    barrageoffset = 8 ;
                                } else {
                                    barrageoffset = 4 ;
                                }
                                for( int i = 0 ; i < bulletList.Size() ; i++ ){
                                    Vector bg = (Vector)bulletList.ElementAt( i ) ;
                                    for( int j = 0 ; j < bg.Size() ; j++ ){
                                        Bullet b = (Bullet)bg.ElementAt( j ) ;
                                        // Bullets whose data passes Check(2) keep their own
                                        // hitFrame_.
                                        if( !( b.data_.Check( 2 ) ) ){
                                            b.hitFrame_ = 5 + j * barrageoffset ;
                                        }
                                        // Rotation starts at 90 and turns by 45 when the shot
                                        // crosses between area 2 and another area. Otherwise it
                                        // turns by +22.5 for targets in group type 1, or by -45. A
                                        // group type 1 shooter whose token dir_ is 1 mirrors the
                                        // angle, so such a shooter in area 2 firing at another
                                        // area gets -135.
                                        b.rotate_ = 90 ;
                                        if( b.from_.GetArea() == 2 && b.target_.GetArea() != 2 ){
                                            b.rotate_ += 45 ;
                                        } else if( b.from_.GetArea() != 2 && b.target_.GetArea() == 2 ){
                                            b.rotate_ -= 45 ;
                                        } else if( b.target_.unit_.GetGroupType() == 1 ){
                                            b.rotate_ += 22.5f ;
                                        } else {
                                            b.rotate_ -= 45 ;
                                        }
                                        if( b.from_.unit_.GetGroupType() == 1 && b.from_.unit_.token_.dir_ == 1 ){
                                            b.rotate_ *= -1 ;
                                        }
                                        // followTraject_ 3 overrides the angle with 180; any other
                                        // trajectory following is switched off.
                                        if( b.followTraject_ == 3 ){
                                            b.rotate_ = 180 ;
                                        } else {
                                            b.followTraject_ = 0 ;
                                        }
                                        b.ChangeState( 2 ) ;
                                        b.speed_ = b.speedMax_ ;
                                        // The bullet starts at the first stored hit point, so
                                        // hitStruckOffset_ must already hold at least one row, as
                                        // the immediate firing path above fills it.
                                        float[] st = b.hitStruckOffset_[ 0 ] ;
                                        b.x_ = st[ 0 ] ;
                                        b.y_ = st[ 1 ] ;
                                        b.h_ = b.baseH_ = st[ 2 ] ;
                                        b.depth_ = (int)st[ 3 ] ;
                                    }
                                }
                                // An adjacent-swap bubble sort orders the shared bullet list by
                                // ascending hitFrame_, leaving it in hit order.
                                for( int i = 0 ; i < apdat_.bullets_.Size() - 1 ; i++ ){
                                    for( int j = apdat_.bullets_.Size() - 1 ; j > i ; j-- ){
                                        Bullet b1 = (Bullet)apdat_.bullets_.ElementAt( j - 1 ) ;
                                        Bullet b2 = (Bullet)apdat_.bullets_.ElementAt( j ) ;
                                        if( b1.hitFrame_ > b2.hitFrame_ ){
                                            Util.ArrayChange( apdat_.bullets_, j - 1, j ) ;
                                        }
                                    }
                                }
                            } else if( apdat_.bullets_.Size() == 0 ){
                                // After setup, the entry lasts until every bullet has been removed
                                // from the list.
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_BATTLE_END ){
                            // On the first frame, every unit's card is cleared and its defense
                            // mode and defense effect frame are reset before the result check.
                            if( so.frame_ == 0 ){
                                for( int i = 0 ; i < groups_.Length ; i++ ){
                                    for( int j = 0 ; j < groups_[ i ].unitList_.Size() ; j++ ){
                                        FieldUnit u = (FieldUnit)groups_[ i ].unitList_.ElementAt( j ) ;
                                        // Null slots in a group's unit list are skipped.
                                        if( u != null ){
                                            u.fighter_.SetCard( null ) ;
                                        }
                                    }
                                }
                                for( int i = 0 ; i < groups_.Length ; i++ ){
                                    for( int j = 0 ; j < groups_[ i ].unitList_.Size() ; j++ ){
                                        FieldUnit u = (FieldUnit)groups_[ i ].unitList_.ElementAt( j ) ;
                                        if( u != null ){
                                            u.fighter_.defenseMode_ = 0 ;
                                            u.fighter_.defenseEffectFrame_ = -1 ;
                                        }
                                    }
                                }
                                // When CheckAndExecuteResult reports true, messages are cleared
                                // and the method returns without raising frame_. This entry
                                // therefore stays at the front at frame 0 and repeats the setup on
                                // the next call.
                                bool ret = CheckAndExecuteResult() ;
                                if( ret ){
                                    cmdBox_.ClearMessage() ;
                                    return ;
                                }
                            }
                            // The entry waits while CheckCrashUnit is true. After that, every
                            // viewport is emptied with only the first left visible, field objects
                            // and bullets are cleared, the form and the command box switch state,
                            // and the turn-end script is queued.
                            if( !( CheckCrashUnit() ) ){
                                for( int i = 0 ; i < apdat_.viewportList_.Size() ; i++ ){
                                    Viewport v = (Viewport)apdat_.viewportList_.ElementAt( i ) ;
                                    v.RemoveAllUnits() ;
                                    v.visible_ = ( i == 0 ) ;
                                }
                                apdat_.objects_.RemoveAllElements() ;
                                apdat_.bullets_.RemoveAllElements() ;
                                ChangeState( 2 ) ;
                                cmdBox_.SetMode( 4 ) ;
                                AddScriptTurnEnd() ;
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_DIVE ){
                            // The turn swings the fighter 25 degrees from its base
                            // rotation, toward the side its direction faces. It eases out over the
                            // first half and in over the second.
                            float destrotate = fighter.dir_ == 0 ? fighter.GetBaseRotate() + 25 : fighter.GetBaseRotate() - 25 ;
                            // For example, a base rotation of 0, dir_ 0 and a start of 10 give a
                            // target of 25 and a sub of 15, so the fighter is at 17.5 halfway
                            // through.
                            float sub = destrotate - so.beginUnitRotate_ ;
                            if( so.frame_ < so.length_ / 2 ){
                                fighter.rotate_ = Graph.Easing( so.beginUnitRotate_, so.beginUnitRotate_ + sub / 2, so.length_ / 2, so.frame_, -80 ) ;
                            } else {
                                fighter.rotate_ = Graph.Easing( so.beginUnitRotate_ + sub / 2, so.beginUnitRotate_ + sub, so.length_ / 2, so.frame_ - so.length_ / 2, 80 ) ;
                            }
                            exit = so.frame_ >= so.length_ ;
                        } else if( so.id_ == ScriptObject.SCR_SURGE ){
                            // Surge eases rotation back to the base rotation in the same two
                            // halves as the dive.
                            float destrotate = fighter.GetBaseRotate() ;
                            float sub = destrotate - so.beginUnitRotate_ ;
                            // The factor multiplies the current speed every frame, so the slowdown
                            // compounds. It eases from 0.7 to 1.0 with an easing length of 10
                            // frames, independent of length_.
                            fighter.speed_ = fighter.speed_ * Graph.Easing( 0.7f, 1.0f, 10, so.frame_, 0 ) ;
                            if( so.frame_ < so.length_ / 2 ){
                                fighter.rotate_ = Graph.Easing( so.beginUnitRotate_, so.beginUnitRotate_ + sub / 2, so.length_ / 2, so.frame_, -80 ) ;
                            } else {
                                fighter.rotate_ = Graph.Easing( so.beginUnitRotate_ + sub / 2, so.beginUnitRotate_ + sub, so.length_ / 2, so.frame_ - so.length_ / 2, 80 ) ;
                            }
                            exit = so.frame_ >= so.length_ ;
                        } else if( so.id_ == ScriptObject.SCR_STATE_CHANGE ){
                            // This entry names its fighter in objects_[0] rather than through a
                            // unit, and it sets both the fighter's state and its animation frame
                            // in one step.
                            fighter = (Fighter)so.objects_[ 0 ] ;
                            fighter.ChangeState( so.values_[ 0 ] ) ;
                            fighter.frame_ = so.values_[ 1 ] ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_MESSAGE ){
                            cmdBox_.AddScriptMessage( (string)so.objects_[ 0 ], so.values_[ 0 ] ) ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_CLRMSG ){
                            cmdBox_.AddScriptClearMessage() ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_MSGWAIT ){
                            // A message wait followed directly by a skill-use entry is skipped at
                            // once.
                            if( 1 < scripts.Size() ){
                                ScriptObject s1 = (ScriptObject)scripts.ElementAt( 1 ) ;
                                if( s1.id_ == ScriptObject.SCR_USE_SKILL ){
                                    exit = true ;
                                }
                            }
                            if( !exit ){
                                // A values_[0] of -1 queues the default message wait, and any
                                // other value a wait of that length. In both cases the entry then
                                // holds until the command box has no script left.
                                if( so.frame_ == 0 ){
                                    if( so.values_[ 0 ] == -1 ){
                                        cmdBox_.AddScriptMessageWait() ;
                                    } else {
                                        cmdBox_.AddScriptMessageWait( so.values_[ 0 ] ) ;
                                    }
                                }
                                // IsEmptyScript is polled every frame until the queued messages
                                // have drained.
                                if( cmdBox_.IsEmptyScript() ){
                                    exit = true ;
                                }
                            }
                        } else if( so.id_ == ScriptObject.SCR_MSGPUSH ){
                            // Like the message wait, the push is queued once, and the entry then
                            // holds until the command box's script is empty.
                            if( so.frame_ == 0 ){
                                cmdBox_.AddScriptMessagePush() ;
                            }
                            if( cmdBox_.IsEmptyScript() ){
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_PASSIVE_MSG ){
                            // Each passive unit still standing in front gets one summary line
                            // built from its log. A log entry of type 0 adds a hit whose damage is
                            // in the second slot, and type 1 counts an avoid.
                            for( int i = 0 ; i < passiveUnit_.Length ; i++ ){
                                if( !( passiveUnit_[ i ].IsExistFront() ) ){
                                    continue ;
                                }
                                FieldUnit u = passiveUnit_[ i ] ;
                                Vector log = passiveUnitLog_[ i ] ;
                                int hitdamage = 0, avoidNum = 0, hitNum = 0 ;
                                for( int j = 0 ; j < log.Size() ; j++ ){
                                    int[] l = (int[])log.ElementAt( j ) ;
                                    if( l[ 0 ] == 0 ){
                                        hitdamage += l[ 1 ] ;
                                        hitNum ++ ;
                                    } else if( l[ 0 ] == 1 ){
                                        avoidNum ++ ;
                                    }
                                }
                                string msg = null ;
                                // The message depends on hit count and total damage: no hits but
                                // at least one avoid, hits with damage, or hits without damage. A
                                // unit with an empty log gets no message.
                                if( hitNum == 0 && avoidNum > 0 ){
                                    msg = MyFormBase.LT( "<0>は全て回避した" ) ;
                                } else if( hitNum > 0 && hitdamage > 0 ){
                                    msg = MyFormBase.LT( "<0>に <co=255,0,0><1></co>のダメージ" ) ;
                                } else if( hitNum > 0 && hitdamage == 0 ){
                                    msg = MyFormBase.LT( "<0>に損傷なし" ) ;
                                }
                                if( msg != null ){
                                    // The name and total damage, joined by a tab, fill the <0> and
                                    // <1> markers, and the message is appended to the current
                                    // queue.
                                    msg = bririlin.unity.util.StringUtil.Replace( msg, u.GetName() + "\t" + hitdamage ) ;
                                    scripts.AddElement( ScriptObject.Message( msg ) ) ;
                                }
                            }
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_SKILL ){
                            bool isPush = ( so.values_[ 0 ] == 1 ) ;
                            int level = so.values_[ 1 ] ;
                            FieldUnit u = so.unit_ ;
                            SkillData skill = (SkillData)so.objects_[ 0 ] ;
                            Parts parts = (Parts)so.objects_[ 1 ] ;
                            FieldUnit t = (FieldUnit)so.objects_[ 2 ] ;
                            BattleTarget bt = (BattleTarget)so.objects_[ 3 ] ;
                            ItemData item = (ItemData)so.objects_[ 4 ] ;
                            // A level of -1 falls back to the pilot's level for this skill, or to
                            // 1 when there is no pilot.
                            if( level == -1 ){
                                level = 1 ;
                                if( u != null && u.fighter_.pilot_ != null ){
                                    level = u.fighter_.pilot_.skillLevel_[ skill.id_ ] ;
                                }
                            }
                            // When an item is given, its name replaces the skill name in the
                            // announcement.
                            string sname = item != null ? item.name_ : skill.name_ ;
                            if( isPush ){
                                // The first frame consumes fuel and queues the announcement, use
                                // texts, sound and either the effect or a message wait behind this
                                // entry. It then moves this entry to the end of its queue and
                                // continues, so the action info below is set only after everything
                                // it queued has played.
                                if( so.frame_ == 0 ){
                                    if( u != null && skill.fuels_[ 0 ] > 0 ){
                                        u.fighter_.SubStatus( 1, u.fighter_.GetFuelConsumeSkill( skill ) ) ;
                                    }
                                    // Skills flagged 128 wait 5 frames before their message and
                                    // skip the closing message wait. Other skills post their
                                    // message first and wait 10 frames after it.
                                    if( skill.Check( 128 ) ){
                                        scripts.AddElement( ScriptObject.Wait( 5 ) ) ;
                                        scripts.AddElement( ScriptObject.Message( MyFormBase.LT( "<0>は<co=0,0,255><1></co>を使って、", u.GetName() + "\t" + sname ) ) ) ;
                                    } else {
                                        scripts.AddElement( ScriptObject.Message( MyFormBase.LT( "<0>は<co=0,0,255><1></co>を使った", u.GetName() + "\t" + sname ) ) ) ;
                                        scripts.AddElement( ScriptObject.Wait( 10 ) ) ;
                                    }
                                    for( int i = 0 ; i < skill.textUse_.Length ; i++ ){
                                        scripts.AddElement( ScriptObject.Message( MyFormBase.LT( skill.textUse_[ i ], u.GetNameP() ) ) ) ;
                                    }
                                    if( skill.seUser_ != -1 ){
                                        scripts.AddElement( ScriptObject.Se( u, skill.seUser_ ) ) ;
                                    }
                                    if( skill.effectUser_ != -1 ){
                                        scripts.AddElement( ScriptObject.Effect( u, 0, 0, 0, skill.effectUser_, 34, 0, 0, skill ) ) ;
                                    } else if( !( skill.Check( 128 ) ) ){
                                        scripts.AddElement( ScriptObject.MessageWait() ) ;
                                    }
                                    // Raising frame_ before re-queuing marks the setup as done, so
                                    // the second pass takes the branch below.
                                    so.frame_ ++ ;
                                    scripts.AddElement( so ) ;
                                    scripts.RemoveElementAt( 0 ) ;
                                    continue ;
                                }
                                Fighter target = null ;
                                // The target fighter is passed only when the battle target holds
                                // exactly one unit; otherwise it is null.
                                if( battleTarget_.units_.Size() == 1 ){
                                    target = ((FieldUnit)battleTarget_.units_.FirstElement()).fighter_ ;
                                }
                                actUnit_.fighter_.SetActionInfo( bt.parts_, bt.GetArmsCategory(), bt.GetCAction(), skill, actUnit_.fighter_.GetUseAuraLevel( 2 ), target, -1, 1 ) ;
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_EFFECT ){
                            // The effect is spawned once, at the unit's effect position shifted by
                            // values_[0..2] and facing 90 or -90 according to the fighter's
                            // direction. Option bit 4 is added unless the form's state_ is 5, and
                            // the effect is kept in objects_[0] for the checks below.
                            if( so.frame_ == 0 ){
                                int x = so.values_[ 0 ] ;
                                int y = so.values_[ 1 ] ;
                                int h = so.values_[ 2 ] ;
                                int effectno = so.values_[ 3 ] ;
                                int depth = so.values_[ 4 ] ;
                                Fighter render = GetRenderFighter( so.unit_ ) ;
                                int[] epos = GetEffectPosition( so.unit_ ) ;
                                // With no effect position there is nothing to show, so the entry
                                // ends at once.
                                if( epos == null ){
                                    exit = true ;
                                } else {
                                    epos[ 0 ] += x ;
                                    epos[ 1 ] += y ;
                                    epos[ 2 ] += h ;
                                    int rotate = ( so.unit_.fighter_.dir_ == 0 ) ? 90 : -90 ;
                                    int option = so.values_[ 7 ] | ( state_ == 5 ? 0 : 4 ) ;
                                    Effect e = apdat_.AddEffectObject( render.GetViewport(), render, effectno, epos[ 0 ], epos[ 1 ], epos[ 2 ], epos[ 3 ], option, new float[]{ rotate } ) ;
                                    e.arg_ = so.objects_[ 1 ] ;
                                    so.objects_[ 0 ] = e ;
                                }
                            }
                            // values_[5] is a countdown that starts only once values_[6] turns 1.
                            // That happens when the effect dies, or when it raises an event of
                            // kind 1, which is consumed here. A negative countdown ends the entry
                            // on the frame it is seen.
                            if( !( exit ) && so.values_[ 5 ] >= 0 ){
                                if( so.values_[ 6 ] == 0 ){
                                    Effect e = (Effect)so.objects_[ 0 ] ;
                                    if( !e.alive_ ){
                                        so.values_[ 6 ] = 1 ;
                                    }
                                    Fighter render = GetRenderFighter( so.unit_ ) ;
                                    Effect.Event ev = apdat_.SearchEffectEvents( e, 1 ) ;
                                    if( ev != null ){
                                        so.values_[ 6 ] = 1 ;
                                        apdat_.RemoveEffectEvents( ev ) ;
                                    }
                                }
                            }
                            // The countdown also runs on the trigger frame. A values_[5] of 3
                            // drops to 2 there and reaches -1, ending the entry, three frames
                            // later; a values_[5] of 0 ends the entry on the trigger frame itself.
                            if( so.values_[ 6 ] == 1 ){
                                so.values_[ 5 ] -- ;
                            }
                            if( so.values_[ 5 ] < 0 ){
                                exit = true ;
                            }
                        } else if( so.id_ == ScriptObject.SCR_ACTION_INFO ){
                            // When values_ is present, the full action info is set from the packed
                            // arguments; otherwise SetActionInfo is called with no arguments.
                            if( so.values_ != null ){
                                so.unit_.fighter_.SetActionInfo( (Parts)so.objects_[ 2 ], so.values_[ 0 ], (int[])so.objects_[ 3 ], (SkillData)so.objects_[ 0 ], so.values_[ 3 ], (Fighter)so.objects_[ 1 ], so.values_[ 1 ], so.values_[ 2 ] ) ;
                            } else {
                                so.unit_.fighter_.SetActionInfo() ;
                            }
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_AFTER_ENCHANT ){
                            // nomsg counts the enchants applied so far. It is used to separate
                            // their messages with a 10-frame wait and to close with a 40-frame
                            // wait.
                            int nomsg = 0 ;
                            for( int i = 0 ; i < actTarget_.Length ; i++ ){
                                if( !( actTarget_[ i ].IsExistFront() ) ){
                                    continue ;
                                }
                                Fighter target = actTarget_[ i ].fighter_ ;
                                // Ratios are sums over badEnchantRatioNum_ contributions, so
                                // dividing gives the average chance out of 100: 150 over 3 becomes
                                // 50. Entries with no skill data, or that CheckEnchantPossible
                                // rejects, are zeroed.
                                if( target.badEnchantRatioNum_ == 0 ){
                                    continue ;
                                }
                                for( int j = 0 ; j < target.badEnchantRatio_.Length ; j++ ){
                                    target.badEnchantRatio_[ j ] /= target.badEnchantRatioNum_ ;
                                    SkillData skill = apdat_.skillData_[ j ] ;
                                    if( skill == null ){
                                        target.badEnchantRatio_[ j ] = 0 ;
                                    } else {
                                        if( target.badEnchantRatio_[ j ] <= 0 ){
                                            continue ;
                                        }
                                        if( !( target.CheckEnchantPossible( skill.id_, null ) ) ){
                                            target.badEnchantRatio_[ j ] = 0 ;
                                        }
                                    }
                                }
                                // Candidates are drawn in random order without repeats, and each
                                // succeeds with its own ratio out of 100. The first success is
                                // applied, so a target gets at most one enchant and may get none.
                                int id = -1 ;
                                Vector list = new Vector() ;
                                for( int j = 0 ; j < target.badEnchantRatio_.Length ; j++ ){
                                    list.AddElement( new JInteger( j ) ) ;
                                }
                                while( list.Size() > 0 ){
                                    int pickIndex = Util.Random( list.Size() ) ;
                                    int pick = ((JInteger)list.ElementAt( pickIndex )).IntValue() ;
                                    list.RemoveElementAt( pickIndex ) ;
                                    int ratio = target.badEnchantRatio_[ pick ] ;
                                    if( ratio <= 0 ){
                                        continue ;
                                    }
                                    if( Util.Random( 100 ) < ratio ){
                                        id = pick ;
                                        break ;
                                    }
                                }
                                if( id == -1 ){
                                    continue ;
                                }
                                // The short wait goes in before every enchant after the first,
                                // separating the messages of consecutive targets.
                                if( nomsg > 0 ){
                                    scripts.AddElement( ScriptObject.MessageWait( 10 ) ) ;
                                }
                                SkillData enchantSkill = apdat_.skillData_[ id ] ;
                                // The messages, sound, status box and effect are queued only when
                                // AddEnchant returns an enchant.
                                Fighter.Enchant enchant = target.AddEnchant( target, id, 1, -1, null ) ;
                                if( enchant != null ){
                                    FieldUnit u = target.unit_ ;
                                    for( int k = 0 ; k < enchantSkill.textEnchant_.Length ; k++ ){
                                        scripts.AddElement( ScriptObject.Message( MyFormBase.LT( enchantSkill.textEnchant_[ k ], target.GetNameP() + "\t" + enchantSkill.name_ ) ) ) ;
                                    }
                                    if( enchantSkill.enchantSeGive_ != -1 ){
                                        scripts.AddElement( ScriptObject.Se( u, enchantSkill.enchantSeGive_ ) ) ;
                                    }
                                    if( enchantSkill.enchantStatusBoxGive_ != -1 ){
                                        scripts.AddElement( ScriptObject.StatusBox( u, enchantSkill.enchantStatusBoxGive_ ) ) ;
                                    }
                                    if( enchantSkill.enchantEffectGive_ != -1 ){
                                        scripts.AddElement( ScriptObject.Effect( u, 0, 0, 0, enchantSkill.enchantEffectGive_, 34, -1, 0, enchantSkill ) ) ;
                                    }
                                    nomsg ++ ;
                                }
                            }
                            if( nomsg > 0 ){
                                scripts.AddElement( ScriptObject.MessageWait( 40 ) ) ;
                            }
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_SET_DIRECTION ){
                            Fighter f = (Fighter)so.objects_[ 0 ] ;
                            f.SetDirection( so.values_[ 0 ], true ) ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_USE_AURA ){
                            so.unit_.fighter_.pilot_.UseAura( 2 ) ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_FUKIDASHI ){
                            // A second value of -1 selects the one-argument SetFukidashi.
                            if( so.values_[ 1 ] == -1 ){
                                so.unit_.SetFukidashi( so.values_[ 0 ] ) ;
                            } else {
                                so.unit_.SetFukidashi( so.values_[ 0 ], so.values_[ 1 ] ) ;
                            }
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_SE ){
                            apdat_.PlaySe( so.values_[ 0 ] ) ;
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_STATUS_BOX ){
                            // A unit without a status box simply ends the entry.
                            StatusBox box = so.unit_.GetStatusBox() ;
                            if( box != null ){
                                box.Effect( so.values_[ 0 ], null ) ;
                            }
                            exit = true ;
                        } else if( so.id_ == ScriptObject.SCR_CASKET_WAIT ){
                            // The queue waits while any field object has 10 in its first slot and
                            // a value under 40 in slot 12.
                            exit = true ;
                            for( int i = 0 ; i < apdat_.objects_.Size() ; i++ ){
                                int[] o = (int[])apdat_.objects_.ElementAt( i ) ;
                                if( o[ 0 ] == 10 && o[ 12 ] < 40 ){
                                    exit = false ;
                                }
                            }
                        }
                        // A finished entry is dropped, and the loop goes straight on to the next
                        // entry of the same queue in this call. An unfinished entry raises frame_
                        // and parks the queue until the next call.
                        if( exit ){
                            scripts.RemoveElementAt( 0 ) ;
                        } else {
                            so.frame_ ++ ;
                            break ;
                        }
                    }
                    // An emptied queue is removed from its group here.
                    if( scripts.Size() == 0 ){
                        sg.scripts_.RemoveElementAt( n ) ;
                    }
                }
                // If any queue still has entries, the whole method stops, so later groups never
                // start while the front group is still running.
                if( sg.scripts_.Size() == 0 ){
                    this.scriptGroups_.RemoveElementAt( 0 ) ;
                } else {
                    break ;
                }
            }
        }
    }
}
