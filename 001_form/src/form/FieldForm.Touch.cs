/*
 * Turns touches on the field view into camera pans, flings, cell picks and arrow presses.
 * OnTouchCamera first shifts the touch point by the camera offset and the view's top edge into
 * field coordinates. It then acts on the event type: type 0 starts a gesture, type 8 pans the
 * camera, type 1 ends a drag, and type 5 acts as a tap. A tap resolves a target through
 * GetTouchMoveCell or GetTouchArrow and turns it into key clicks. The handlers share the
 * drag-sample list touchCameraPoint_ and the flags touchDragCamera_ and cameraLock_, which type 0
 * resets.
 */
using System;
using System.Linq;
using java.lang;
using java.util;
using bririlin.unity;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using game.field;
using main;

namespace form{
	
public partial class FieldForm:MyFormBase{
	private static readonly int[][] softLabels_=new int[][]
	{new int[2],new int[]{37,29},new int[]{0,3},new int[2],new int[2],new int[2],new int[2]};

	public static int VIEW_X=0;

	/// <summary>
	/// Subtracted from the touch y so that field y is counted from the view's top edge.
	/// </summary>
	public static int VIEW_Y=54;

	public static int VIEW_W=240;

	/// <summary>
	/// With VIEW_Y at 54 this is 126.
	/// </summary>
	public static int VIEW_H=180-VIEW_Y;

	public void OnTouchCamera(int type, int v, TouchEvent e){
		// With n at 100 the scale factor is 1, so e.x=30 with camX_=10 gives fieldX=40, and e.y=60
		// gives fieldY=camY_+6.
		int n=100;
		int fieldX=camX_+((int)e.x)*100/n;
		int fieldY=camY_+((((int)e.y))-VIEW_Y)*100/n;
		float dragX=((float)(((int)e.dx)*100/n));
		float dragY=((float)(((int)e.dy)*100/n));
		FieldChip chip=null;
		data.SkillData skillData=null;
		Card card=card_;
		bool cardMove=false;
		// A card's movement is previewed when state_ is 1 and the command box is in mode 3, or,
		// below, in mode 6 with a skill whose movementPer_ isn't -1; both need cardSelect_ to be a
		// valid index into apdat_.cards_.
		if(state_==1&&cmdBox_.mode_==3&&0<=cmdBox_.cardSelect_&&cmdBox_.cardSelect_<apdat_.cards_.Size()){
			card=(Card)apdat_.cards_.ElementAt(cmdBox_.cardSelect_);
			cardMove=true;
		}
		if(cmdBox_.mode_==6&&((int)cmdBox_.skill_.movementPer_)!=-1&&0<=cmdBox_.cardSelect_&&cmdBox_.cardSelect_<apdat_.cards_.Size()){
			card=(Card)apdat_.cards_.ElementAt(cmdBox_.cardSelect_);
			skillData=cmdBox_.skill_;
			cardMove=true;
		}
		switch(type){
			case 0:
				touchCameraPoint_.RemoveAllElements();
				touchCameraSpeed_.Set(0f,0f,0f);
				touchDragCamera_=true;
				cameraLock_=true;
				cameraDownX_=e.x;
				cameraDownY_=e.y;
				if(state_==2||cardMove){
					if(card!=null){
						chip=GetTouchMoveCell(fieldX,fieldY);
					}
				}
				// A reachable cell takes priority over the movement arrows for the press effect,
				// and at most one effect is added.
				if(chip!=null){
					surface.TouchEffect touchEffect=view_.AddEffect(2,0,0,-1,null);
					touchEffect.arg_=new object[]{chip,unitX_,unitY_,loopCounter_};
					break;
				}
				int[] touchArrow=GetTouchArrow(fieldX,fieldY);
				if(touchArrow!=null){
					surface.TouchEffect touchEffect2=view_.AddEffect(3,0,0,-1,null);
					touchEffect2.arg_=touchArrow;
					break;
				}
				break;
			case 5:
				// Only acts when type 8 stored no drag samples since type 0 cleared the list, so a
				// pan doesn't also count as a tap.
				if(touchCameraPoint_.Size()==0){
					if(state_==2){
						UpdateDistMap(moveBeginPosition_[2],moveBeginPosition_[3]);
					}else if(state_!=0){
						int[] cellLocation=game.field.Field.GetCellLocation(unitX_,unitY_);
						UpdateDistMap(cellLocation[0],cellLocation[1]);
					}
					if(state_==2||cardMove){
						if(card!=null){
							chip=GetTouchMoveCell(fieldX,fieldY);
						}
					}
					if(chip!=null){
						if(cardMove){
							MoveSelectMode(card,skillData);
						}
						int[] cellLocation2=game.field.Field.GetCellLocation(unitX_,unitY_);
						// Tapping the unit's own cell confirms with a key click instead of
						// planning a route.
						if(cellLocation2[0]==chip.xi_&&cellLocation2[1]==chip.yi_){
							canvas_.KeyClick(1048576);
						}else{
							int xi=chip.xi_;
							int yi=chip.yi_;
							if(routeMap_[yi][xi].Count>0){
								if(xi!=cellLocation2[0]||yi!=cellLocation2[1]){
									System.Collections.Generic.List<FieldChip[]> routes=routeMap_[yi][xi];
									FieldChip[] route=null;
									int bestRoute=0;
									int bestLength=0;
									System.Collections.Generic.List<FieldChip> walked=new System.Collections.Generic.List<FieldChip>();
									// Rebuilds the path already walked from the move start plus
									// moveRoute_; each direction steps one chip, and a way chip is
									// stepped across to the cell beyond.
									xi=moveBeginPosition_[2];
									yi=moveBeginPosition_[3];
									walked.Add(field_.mapchips_[yi][xi]);
									for(int i=0;i<moveRoute_.Size();i++){
										int dir=((JInteger)moveRoute_.ElementAt(i)).IntValue();
										xi+=AppData.DIRECT1[dir][0];
										yi+=AppData.DIRECT1[dir][1];
										walked.Add(field_.mapchips_[yi][xi]);
										if(field_.mapchips_[yi][xi].IsWay()){
											xi+=AppData.DIRECT1[dir][0];
											yi+=AppData.DIRECT1[dir][1];
											walked.Add(field_.mapchips_[yi][xi]);
										}
									}
									int[] prefixLengths=new int[routes.Count];
									// Picks the candidate route sharing the longest prefix with
									// the walked path; ties keep the earlier route, and with no
									// match at all route 0 is used.
									for(int j=0;j<routes.Count;j++){
										route=routes[j];
										for(int k=0;k<walked.Count&&k<route.Length;k++){
											if(walked[k].xi_==route[k].xi_&&walked[k].yi_==route[k].yi_){
												prefixLengths[j]++;
												if(bestLength<prefixLengths[j]){
													bestLength=prefixLengths[j];
													bestRoute=j;
												}
											}else{
												break;
											}
										}
									}
									route=routes[bestRoute];
									xi=moveBeginPosition_[2];
									yi=moveBeginPosition_[3];
									moveRoute_.RemoveAllElements();
									// Re-encodes the route as directions from each previous cell:
									// x-1 gives 3, x+1 gives 1, y-1 gives 0 and y+1 gives 2. A way
									// chip is skipped so the next step starts from the cell beyond
									// it.
									for(int l=0;l<route.Length;l++){
										FieldChip fieldChip=route[l];
										if((xi-1)==fieldChip.xi_){
											moveRoute_.Add(new JInteger(3));
										}else if((xi+1)==fieldChip.xi_){
											moveRoute_.Add(new JInteger(1));
										}else if((yi-1)==fieldChip.yi_){
											moveRoute_.Add(new JInteger(0));
										}else if((yi+1)==fieldChip.yi_){
											moveRoute_.Add(new JInteger(2));
										}
										if(fieldChip.IsWay()){
											fieldChip=route[++l];
										}
										xi=fieldChip.xi_;
										yi=fieldChip.yi_;
									}
									// The unit is placed at the center of the route's last chip
									// before the confirming key click.
									FieldChip lastChip=route.Last();
									int[] cellCenter=game.field.Field.GetCellCenter(lastChip.xi_,lastChip.yi_);
									SetUnitPosition(cellCenter[0],cellCenter[1],false);
									canvas_.KeyClick(1048576);
								}
							}
						}
					}else{
						int[] touchArrow2=GetTouchArrow(fieldX,fieldY);
						if(touchArrow2!=null){
							if(touchArrow2[2]==0){
								canvas_.KeyClick(131072);
							}else if(touchArrow2[2]==2){
								canvas_.KeyClick(524288);
							}else if(touchArrow2[2]==3){
								canvas_.KeyClick(65536);
							}else if(touchArrow2[2]==1){
								canvas_.KeyClick(262144);
							}
						}
					}
				}
				break;
			case 1:
				if(touchCameraPoint_.Size()>0&&touchDragCamera_){
					int[] oldest=(int[])touchCameraPoint_.FirstElement();
					// Fling speed is the current drag minus the list's first sample, the most
					// recently inserted, put into the x and z components. The fractional remainder
					// is cleared.
					touchCameraSpeed_.Set(((float)(((int)dragX)-oldest[0])),0f,((float)(((int)dragY)-oldest[1])));
					touchCameraDecimal_.Set(0f,0f,0f);
				}
				touchDragCamera_=false;
				break;
			case 8:
				// While cameraLock_ is set, moves under 4 pixels from the press point are ignored.
				// The first larger move clears the lock, so small moves after it pan.
				if(cameraLock_&&JMath.Abs(cameraDownX_-((int)e.x))<4&&JMath.Abs(cameraDownY_-((int)e.y))<4){
					break;
				}
				cameraLock_=false;
				int[] sample;
				if(touchDragCamera_){
					SetCameraPosition(this.camX_-((int)dragX),this.camY_-((int)dragY));
				}
				sample=null;
				// Keeps at most 5 samples, newest first; at the limit the last array is reused,
				// removed and reinserted at the front.
				if(touchCameraPoint_.Size()<5){
					sample=new int[]{(int)dragX,(int)dragY};
				}else{
					sample=(int[])touchCameraPoint_.LastElement();
					sample[0]=(int)dragX;
					sample[1]=(int)dragY;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size()-1);
				}
				touchCameraPoint_.InsertElementAt(sample,0);
				break;
		}
	}

	private static int[] getCameraPosition_result=new int[2];

	/// <summary>
	/// Draws this form into an image the size of the game view and hands it to the game form before
	/// switching to it. The switch result is returned.
	/// </summary>
	private bool ReturnToGameForm(){
		apdat_.frmGame_.imgFieldForm_=Image.CreateImage(view_.GetGameWidth(),view_.GetGameHeight(),Image.Format.ARGB8888,(Image.Filter)(-1));
		Offscreen.Render(apdat_.frmGame_.imgFieldForm_,
			delegate(Graphics g,Offscreen ofs){
			_draw(g);
			return true;
		});
		return formMan_.ChangeCurrentForm(apdat_.frmGame_,false);
	}

	/// <summary>
	/// Scans in row-major order and returns the first cell with a non-empty route list whose hit
	/// box contains the point. The box is 45x27 from 11 pixels above-left of the chip, so a chip at
	/// (100,50) covers x 89 to 133 and y 39 to 65.
	/// </summary>
	public FieldChip GetTouchMoveCell(int x,int y){
		for(int i=0;i<field_.mapchips_.Length;i++){
			for(int j=0;j<field_.mapchips_[i].Length;j++){
				FieldChip fieldChip=field_.mapchips_[i][j];
				if(fieldChip.IsCell()&&routeMap_[i][j]!=null&&0<routeMap_[i][j].Count){
					int sx=((int)fieldChip.x_)-6-5;
					int sy=((int)fieldChip.y_)-6-5;
					int width=45;
					int height=27;
					if(KairoMath.CheckHitPointRect(x,y,sx,sy,width,height)){
						return fieldChip;
					}
				}
			}
		}
		return null;
	}

	public int[] GetTouchArrow(int x,int y){
		int[] result=null;
		// Arrows exist only in state 2 with no script queued, one for each link of the unit's
		// current cell.
		if(state_==2&&script_.Size()==0){
			int bestCloseness=0;
			int[] cellLocation=game.field.Field.GetCellLocation(unitX_,unitY_);
			FieldChip fieldChip=field_.mapchips_[cellLocation[1]][cellLocation[0]];
			for(int i=0;i<fieldChip.link_.Length;i++){
				int dir=fieldChip.link_[i];
				// The distance alternates between 5 and 6 every 8 frames, and direction 0 gets 4
				// more.
				int distance=5+(frame_/8)%2;
				if(dir==0){
					distance+=4;
				}
				int arrowX=unitX_+ARROW_OFFSET[dir][0]*distance;
				int arrowY=unitY_+ARROW_OFFSET[dir][1]*distance;
				if(dir==3||dir==1){
					arrowY-=5;
				}else{
					arrowY-=4;
				}
				bool active=true;
				// Once the route has reached moveDist_ steps, only the arrow reversing the last
				// step stays active, so the unit can only backtrack.
				if(moveRoute_.Size()>=moveDist_){
					if(((JInteger)moveRoute_.LastElement()).IntValue()!=(dir+2)%4){
						active=false;
					}
				}
				if(active){
					short[] boundingRect=apdat_.resField_.seb[10].GetBoundingRect(dir);
					int left=arrowX+boundingRect[0];
					int top=arrowY+boundingRect[1];
					int right=left+boundingRect[2];
					int bottom=top+boundingRect[3];
					// The hit box is widened by 5 pixels across the arrow and stretched 10 pixels
					// in its pointing direction.
					if(dir==3||dir==1){
						top-=5;
						bottom+=5;
						if(dir==3){
							left-=10;
						}else{
							right+=10;
						}
					}else if(dir==0||dir==2){
						left-=5;
						right+=5;
						if(dir==0){
							top-=10;
						}else{
							bottom+=10;
						}
					}
					if(KairoMath.CheckHitPointRect(x,y,left,top,right-left,bottom-top)){
						// Closeness is the sum, per axis, of half the extent minus the distance
						// from the box center. For a 20x10 box touched at its center it is
						// 10+5=15, and the highest value wins.
						int closeness=(right-left)/2-Math.Abs(x-left-(right-left)/2)+(bottom-top)/2-Math.Abs(y-top-(bottom-top)/2);
						if(bestCloseness<closeness||result==null){
							bestCloseness=closeness;
							// The result holds the arrow's x, its y and its direction.
							result=new int[]{arrowX,arrowY,dir};
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Sends a key click only when the right soft label matches the indexed entry, and always
	/// reports the key as handled.
	/// </summary>
	public override bool ProcessBackKey(){
		if(canvas_.GetSoftLabelR()==AppData.softLabels_[29]){
			canvas_.KeyClick(4194304);
		}
		return true;
	}
}}
