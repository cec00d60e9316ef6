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

	public static int VIEW_Y=54;

	public static int VIEW_W=240;

	public static int VIEW_H=180-VIEW_Y;

	/// <summary>
	/// Touch handler for the field view. Type 0 is press, 5 is tap, 1 is release and 8 is drag.
	/// With the scale n fixed at 100, screen coordinates map one-to-one onto field coordinates
	/// offset by the camera, with y measured from the top of the view area (VIEW_Y).
	/// </summary>
	public void OnTouchCamera(int type, int v, TouchEvent e){
		int n=100;
		int num=camX_+((int)e.x)*100/n;
		int num2=camY_+((((int)e.y))-VIEW_Y)*100/n;
		float num3=((float)(((int)e.dx)*100/n));
		float num4=((float)(((int)e.dy)*100/n));
		FieldChip chip=null;
		data.SkillData skillData=null;
		Card card=card_;
		bool flag=false;
		// A card move can be picked from the command box in mode 3 while state_ is 1, or in mode 6
		// when the chosen skill has a movement value other than -1. Either way the selected index
		// must lie inside the card list.
		bool flag2=state_==1&&cmdBox_.mode_==3&&0<=cmdBox_.cardSelect_&&cmdBox_.cardSelect_<apdat_.cards_.Size();
		if(flag2){
			card=(Card)apdat_.cards_.ElementAt(cmdBox_.cardSelect_);
			flag=true;
		}
		if(cmdBox_.mode_==6&&((int)cmdBox_.skill_.movementPer_)!=-1&&0<=cmdBox_.cardSelect_&&cmdBox_.cardSelect_<apdat_.cards_.Size()){
			card=(Card)apdat_.cards_.ElementAt(cmdBox_.cardSelect_);
			skillData=cmdBox_.skill_;
			flag=true;
		}
		switch(type){
			case 0:
				touchCameraPoint_.RemoveAllElements();
				touchCameraSpeed_.Set(0f,0f,0f);
				touchDragCamera_=true;
				cameraLock_=true;
				cameraDownX_=e.x;
				cameraDownY_=e.y;
				// On press, only a highlight effect is added so the touched cell or arrow shows
				// feedback. The move itself waits for the tap event.
				if(state_==2||flag){
					if(card!=null){
						chip=GetTouchMoveCell(num,num2);
					}
				}
				if(chip!=null){
					surface.TouchEffect touchEffect=view_.AddEffect(2,0,0,-1,null);
					touchEffect.arg_=new object[]{chip,unitX_,unitY_,loopCounter_};
					break;
				}
				int[] touchArrow=GetTouchArrow(num,num2);
				if(touchArrow!=null){
					surface.TouchEffect touchEffect2=view_.AddEffect(3,0,0,-1,null);
					touchEffect2.arg_=touchArrow;
					break;
				}
				break;
			case 5:
				// A tap only counts when no drag samples were recorded. A press that moves fewer
				// than 4 pixels never adds a sample, so it still counts as a tap.
				if(touchCameraPoint_.Size()==0){
					if(state_==2){
						// The distance map is rebuilt from the move's start cell while moving, or
						// from the unit's current cell otherwise. This keeps routeMap_ current
						// before the touched cell is checked against it.
						UpdateDistMap(moveBeginPosition_[2],moveBeginPosition_[3]);
					}else if(state_!=0){
						int[] cellLocation=game.field.Field.GetCellLocation(unitX_,unitY_);
						UpdateDistMap(cellLocation[0],cellLocation[1]);
					}
					if(state_==2||flag){
						if(card!=null){
							chip=GetTouchMoveCell(num,num2);
						}
					}
					if(chip!=null){
						if(flag){
							MoveSelectMode(card,skillData);
						}
						int[] cellLocation2=game.field.Field.GetCellLocation(unitX_,unitY_);
						// Tapping the unit's own cell sends the same key as confirming a route.
						if(cellLocation2[0]==chip.xi_&&cellLocation2[1]==chip.yi_){
							canvas_.KeyClick(1048576);
						}else{
							int xi_=chip.xi_;
							int yi_=chip.yi_;
							if(routeMap_[yi_][xi_].Count>0){
								if(xi_!=cellLocation2[0]||yi_!=cellLocation2[1]){
									System.Collections.Generic.List<FieldChip[]> list=routeMap_[yi_][xi_];
									FieldChip[] array=null;
									int num8=0;
									int num9=0;
									System.Collections.Generic.List<FieldChip> list2=new System.Collections.Generic.List<FieldChip>();
									// Replays moveRoute_ from the start cell to rebuild the chips
									// already walked. A way chip is stepped through once more in
									// the same direction, so one direction covers two chips.
									xi_=moveBeginPosition_[2];
									yi_=moveBeginPosition_[3];
									list2.Add(field_.mapchips_[yi_][xi_]);
									for(int i=0;i<moveRoute_.Size();i++){
										int dir=((JInteger)moveRoute_.ElementAt(i)).IntValue();
										xi_+=AppData.DIRECT1[dir][0];
										yi_+=AppData.DIRECT1[dir][1];
										list2.Add(field_.mapchips_[yi_][xi_]);
										if(field_.mapchips_[yi_][xi_].IsWay()){
											xi_+=AppData.DIRECT1[dir][0];
											yi_+=AppData.DIRECT1[dir][1];
											list2.Add(field_.mapchips_[yi_][xi_]);
										}
									}
									// Each candidate route scores the length of its common prefix
									// with the walked path. The first route with the longest
									// prefix wins, and it defaults to index 0 when nothing
									// matches. For example, with walked A,B,C and candidates A,B,D
									// and A,B,C,E, the scores are 2 and 3, so the second route is
									// picked.
									int[] array2=new int[list.Count];
									for(int j=0;j<list.Count;j++){
										array=list[j];
										for(int k=0;k<list2.Count&&k<array.Length;k++){
											if(list2[k].xi_==array[k].xi_&&list2[k].yi_==array[k].yi_){
												array2[j]++;
												if(num9<array2[j]){
													num9=array2[j];
													num8=j;
												}
											}else{
												break;
											}
										}
									}
									array=list[num8];
									xi_=moveBeginPosition_[2];
									yi_=moveBeginPosition_[3];
									moveRoute_.RemoveAllElements();
									// Turns the chosen route back into directions: 3 is -x, 1 is
									// +x, 0 is -y and 2 is +y. After a way chip, the next chip is
									// skipped, so each direction spans the way and the cell beyond
									// it.
									for(int l=0;l<array.Length;l++){
										FieldChip fieldChip=array[l];
										if((xi_-1)==fieldChip.xi_){
											moveRoute_.Add(new JInteger(3));
										}else if((xi_+1)==fieldChip.xi_){
											moveRoute_.Add(new JInteger(1));
										}else if((yi_-1)==fieldChip.yi_){
											moveRoute_.Add(new JInteger(0));
										}else if((yi_+1)==fieldChip.yi_){
											moveRoute_.Add(new JInteger(2));
										}
										if(fieldChip.IsWay()){
											fieldChip=array[++l];
										}
										xi_=fieldChip.xi_;
										yi_=fieldChip.yi_;
									}
									FieldChip fieldChip2=array.Last();
									int[] cellCenter=game.field.Field.GetCellCenter(fieldChip2.xi_,fieldChip2.yi_);
									SetUnitPosition(cellCenter[0],cellCenter[1],false);
									canvas_.KeyClick(1048576);
								}
							}
						}
					}else{
						int[] touchArrow2=GetTouchArrow(num,num2);
						if(touchArrow2!=null){
							// Arrow direction 0 to 3 is turned into the matching direction key
							// click.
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
					int[] array3=(int[])touchCameraPoint_.FirstElement();
					// Flick speed is the latest drag delta minus the oldest stored sample, among
					// at most 5 kept samples.
					touchCameraSpeed_.Set(((float)(((int)num3)-((int)array3[0]))),0f,((float)(((int)num4)-((int)array3[1]))));
					touchCameraDecimal_.Set(0f,0f,0f);
				}
				touchDragCamera_=false;
				break;
			case 8:
				// Movement within 4 pixels of the press point is ignored until the drag first
				// leaves that box. After that, cameraLock_ is cleared and every move pans the
				// camera.
				if(cameraLock_&&JMath.Abs(cameraDownX_-((int)e.x))<4&&JMath.Abs(cameraDownY_-((int)e.y))<4){
					break;
				}
				cameraLock_=false;
				int[] array4;
				if(touchDragCamera_){
					SetCameraPosition(this.camX_-((int)num3),this.camY_-((int)num4));
				}
				array4=null;
				// Newest sample goes at index 0. Once 5 samples are held, the oldest array is
				// reused so the buffer stays at 5 without allocating.
				if(touchCameraPoint_.Size()<5){
					array4=new int[]{(int)num3,(int)num4};
				}else{
					array4=(int[])touchCameraPoint_.LastElement();
					array4[0]=(int)num3;
					array4[1]=(int)num4;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size()-1);
				}
				touchCameraPoint_.InsertElementAt(array4,0);
				break;
		}
	}

	private static int[] getCameraPosition_result=new int[2];

	private bool ReturnToGameForm(){
		// The field is drawn into an image before switching forms, so the game form can show it as
		// its backdrop.
		apdat_.frmGame_.imgFieldForm_=Image.CreateImage(view_.GetGameWidth(),view_.GetGameHeight(),Image.Format.ARGB8888,(Image.Filter)(-1));
		Offscreen.Render(apdat_.frmGame_.imgFieldForm_,
			delegate(Graphics g,Offscreen ofs){
			_draw(g);
			return true;
		});
		return formMan_.ChangeCurrentForm(apdat_.frmGame_,false);
	}

	/// <summary>
	/// Returns the first cell whose route list is not empty and whose hit box, starting 11 pixels
	/// up and left of the chip's position, contains the point. Otherwise it returns null.
	/// </summary>
	public FieldChip GetTouchMoveCell(int x,int y){
		for(int i=0;i<field_.mapchips_.Length;i++){
			for(int j=0;j<field_.mapchips_[i].Length;j++){
				FieldChip fieldChip=field_.mapchips_[i][j];
				if(fieldChip.IsCell()&&routeMap_[i][j]!=null&&0<routeMap_[i][j].Count){
					int sx=((int)fieldChip.x_)-6-5;
					int sy=((int)fieldChip.y_)-6-5;
					int num=SCR_CHECKPOINT;
					int num2=SCR_DEL_ENCHANT;
					if(KairoMath.CheckHitPointRect(x,y,sx,sy,num,num2)){
						return fieldChip;
					}
				}
			}
		}
		return null;
	}

	public int[] GetTouchArrow(int x,int y){
		int[] result=null;
		// Arrows can only be hit while moving and when no script is queued.
		if(state_==2&&script_.Size()==0){
			int num=0;
			int[] cellLocation=game.field.Field.GetCellLocation(unitX_,unitY_);
			FieldChip fieldChip=field_.mapchips_[cellLocation[1]][cellLocation[0]];
			for(int i=0;i<fieldChip.link_.Length;i++){
				int num2=fieldChip.link_[i];
				// The arrow distance alternates between 5 and 6 every 8 frames, and up arrows sit
				// 4 further out. The hit test follows the drawn position.
				int num3=5+(frame_/8)%2;
				if(num2==0){
					num3+=4;
				}
				int num4=unitX_+((int)ARROW_OFFSET[num2][0])*num3;
				int num5=unitY_+((int)ARROW_OFFSET[num2][1])*num3;
				if(num2==3||num2==1){
					num5-=5;
				}else{
					num5-=4;
				}
				bool flag=true;
				// Once the full move distance is used, only the arrow that reverses the last step
				// stays active.
				if(moveRoute_.Size()>=moveDist_){
					if(((JInteger)moveRoute_.LastElement()).IntValue()!=(num2+2)%4){
						flag=false;
					}
				}
				if(flag){
					short[] boundingRect=apdat_.resField_.seb[10].GetBoundingRect(num2);
					int num6=num4+((int)boundingRect[0]);
					int num7=num5+((int)boundingRect[1]);
					int num8=num6+((int)boundingRect[2]);
					int num9=num7+((int)boundingRect[3]);
					// Arrow hit boxes are widened by 5 on each side across the direction and by 10
					// outward along it.
					if(num2==3||num2==1){
						num7-=5;
						num9+=5;
						if(num2==3){
							num6-=10;
						}else{
							num8+=10;
						}
					}else if(num2==0||num2==2){
						num6-=5;
						num8+=5;
						if(num2==0){
							num7-=10;
						}else{
							num9+=10;
						}
					}
					if(KairoMath.CheckHitPointRect(x,y,num6,num7,num8-num6,num9-num7)){
						// When several boxes overlap, the hit closest to its box centre wins.
						int num10=(num8-num6)/2-Math.Abs(x-num6-(num8-num6)/2)+(num9-num7)/2-Math.Abs(y-num7-(num9-num7)/2);
						if(num<num10||result==null){
							num=num10;
							result=new int[]{num4,num5,num2};
						}
					}
				}
			}
		}
		return result;
	}

	public override bool ProcessBackKey(){
		// Back only acts when the right soft label matches that entry, and it then clicks the same
		// key. The key is always reported as handled.
		if(canvas_.GetSoftLabelR()==AppData.softLabels_[SCR_ENCOUNT_GAUGE_UP]){
			canvas_.KeyClick(4194304);
		}
		return true;
	}
}}
