/*
 * Draws one frame of the sub-form's screens in _draw4, branching on type_. The branches are the
 * lottery selection grid, the lottery drawing scene, the town camp menu, the item analysis setup,
 * picker and result screens, and the three-page team information window; any other type_ goes to
 * _draw4a. Each branch reads state that the rest of SubForm advances (mode_, frame_, loopCounter_,
 * select_, selects_, page_, the qlist/list arrays and the ary1_/ary2_ vectors) and renders from
 * it, apart from a few counters it steps itself. Touch regions are registered through
 * GameView.AddTouch while drawing, with the same packed ids that CheckTouch compares, so hit areas
 * follow the drawn layout. Every Push of matrix, clip, font, origin, render or blend mode is
 * popped within the same branch.
 */
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Called with the target Graphics for each frame. It also mutates frame2_ in selection
		/// mode 2, lotSampleCount_ in lottery mode 1 and save_.ints[128] on team page 2, so each
		/// extra call advances those.
		/// </summary>
		private void _draw4(bririlin.unity.ui.Graphics g)
		{
			// Lottery selection: cards from qlist1_, each drawn from apdat_.lotData_. Positions
			// only tell index 0 apart from the rest, so the layout holds two rows and two columns.
			// mode_ 1 is interactive and registers touches; mode_ 2 is the closing animation
			// driven by frame2_.
			if(type_==TYPE_LOTTERY_SELECT)
			{
				// frame2_ is stepped here in the draw path, so the closing animation runs at the
				// draw rate.
				if(mode_==2) {
					frame2_ ++;
				}
				
				// a2 drives the window fade while closing; outside mode 2 the push below is
				// skipped and a2 has no effect.
				int a2=bririlin.unity.graph.Graph.Easing(255,0, 5,frame2_,0);
				if(mode_==2) {
					g.PushRenderMode(1,a2,255-a2);
				}
				// The code uses rect[9] and rect[7] as the left and right edges of the content
				// box, rect[6] and rect[8] as its top and bottom, and rect[10] and rect[11] as its
				// width and height.
				int[] rect=DrawWindow(g,218,205,LT("くじ引き"), 8,8, 21,4);
				if(mode_==2) {
					g.PopRenderMode();
				}
				
				int x=rect[9]+10;
				int y=GetBoxHeaderY(rect[6]);
				
				// Each card takes half the content size less margins: with rect[10]=200,
				// lx=(200-14)/2-2=91.
				int lx=(rect[10]-14)/2-2;
				int ly=(rect[11]-14)/2-2;
				for(int i=0;i<qlist1_.Length;i++)
				{
					for(int j=0;j<qlist1_[i].Length;j++)
					{
						// Column 0 hugs the left edge and every other column the right edge; rows
						// do the same against top and bottom.
						x=(j==0)?(rect[9]+7):(rect[7]-7-lx);
						y=(i==0)?(rect[6]+7):(rect[8]-7-ly);
						
						int ww=lx;
						int hh=ly;
						// Cards ease from half to full size with frame_ while opening; in mode 2
						// they shrink toward zero with frame2_ instead. x and y then move by half
						// the lost size so each card scales about its own centre, e.g. ww=91 and
						// w=45 moves x by 23.
						int w=Graph.Easing(ww/2,ww,6,frame_,80);
						int h=Graph.Easing(hh/2,hh,6,frame_,80);
						if(mode_==2)
						{
							w=Graph.Easing(ww,0, 4,frame2_,-80);
							h=Graph.Easing(hh,0, 4,frame2_,-80);
						}
						
						x+=(ww-w)/2;
						y+=(hh-h)/2;
						
						// 黒枠
						if(w>0&&h>0)
						{
							// A translucent black rectangle at the unshifted position is the
							// card's shadow. Zero-size cards skip all of this, which also keeps
							// them from registering touches.
							g.SetRenderMode(1,180,75);
							g.SetColor(0,0,0);
							g.FillRect(x,y,w,h);
							g.SetRenderMode();
							
							// This id matches the one given to AddTouch further down, so
							// CheckTouch reports this card. While it is not pressed the card is
							// drawn 2 pixels up and left, raised above the shadow; a press drops
							// it onto the shadow.
							if(!view_.CheckTouch(3,0xf0000|BitUtil.Join((sbyte)j, (sbyte)i)))
							{
								x-=2; y-=2;
							}
							
							// Grey border half a pixel outside the white card face.
							g.SetColor(64,64,64);
							g.FillRect(x-0.5f,y-0.5f,w+1,h+1);
							g.SetColor(0xff,0xff,0xff);
							g.FillRect(x,y,w,h);
							
							// 景品の絵
							data.LotData lo=apdat_.lotData_[qlist1_[i][j]];
							
							// rx/ry is the picture area 1 pixel inside the card; tx/ty anchor the
							// prize at its horizontal centre and a third of the way down.
							int rx=w-2;
							int ry=h-2;
							int x2=x+w/2-rx/2;
							int y2=y+h/2-ry/2;
							if(rx>0&&ry>0)
							{
								// Clip to the picture area so the backdrop and prize art cannot
								// spill over the border; ClearClip further down ends it.
								g.SetClip(x2,y2,rx,ry);
								float zoom=0.5f;
								int tx=x2+rx/2;
								int ty=y2+ry/3;
								// Backdrop cut from imgTmp_ around a source centre of 120, with a
								// source twice the destination size, so it appears at half scale.
								g.DrawScaledImage(imgTmp_, x2,y2,rx,ry, 120-rx*2/2,120-ry*2/3,rx*2,ry*2);
								// Everything up to the matching PopMatrix is drawn at half scale.
								g.PushMatrix(Matrix.Scale(zoom,zoom,0,0));
								
								// zy is the prize's ground line, halfway from ty to the picture
								// bottom plus 10; type_ 1 lots sit 6 pixels higher.
								int zy=ty+(y2+ry-ty)/2+10;
								if(lo.type_==1) {
									zy-=6;
								}
								// r lifts the prize on a 15-frame cycle while its shadow stays at
								// zy.
								float r=main.Util.Easing2(0f,2f,15f,(float)(frame_%15),80f);
								// Prize art depends on lo.id_. Ids 0 and 2 use lottery sprites,
								// and ids 1 and 3 draw a container (variant 0 for id 1, 1 for id
								// 3). Each draws a half-transparent shadow first, then the object
								// raised by r; other ids draw no prize.
								if(lo.id_==0)
								{
									g.SetRenderMode(1,128,128);
									apdat_.resLottery_.DrawSeb(g, tx,zy, 11,0);
									g.SetRenderMode();
									apdat_.resLottery_.DrawSeb(g, tx,zy-r, 14,0);
								}
								if(lo.id_==2)
								{
									g.SetRenderMode(1,128,128);
									apdat_.resLottery_.DrawSeb(g, tx,zy, 12,0);
									g.SetRenderMode();
									apdat_.resLottery_.DrawSeb(g, tx,zy-r, 1,2);
								}
								if(lo.id_==1||lo.id_==3)
								{
									g.SetRenderMode(1,128,128);
									DrawContainerShadow(g, tx,zy, null);
									g.SetRenderMode();
									DrawContainer(g, tx,zy-r, (lo.id_==1)?0:1, 0);
								}
								g.PopMatrix();
								
								// Touches are registered only in the interactive mode, so the
								// opening and closing animations cannot be tapped.
								if(mode_==1) {
									surface.GameView.AddTouch(g, 3, x,y,w,h, 0xf0000|BitUtil.Join((sbyte)j, (sbyte)i), TouchOption.Create(2048).Margin(0,0,0,0));
								}
								
								// Name banner across the top of the picture: a green strip whose
								// alpha pulses on a 40-frame cycle.
								int nx=x2+rx/2;
								int ny=y2+3;
								int al=main.Util.Easing2(32,64,40,frame_%40,0);
								int at=main.Util.Easing2(128,255,40,frame_%40,0);
								g.SetColor(0,0xff,100,al);
								g.FillRect(x2,ny-3, rx,16);
								
								// The name is drawn one character at a time, each with a 1-pixel
								// black shadow, stepping by that character's width; starting at
								// nx-lw/2 centres the whole string.
								g.PushFont(10);
								int lw=g.StringWidth(lo.name_);
								nx-=lw/2;
								for(int k=0;k<lo.name_.Length;k++)
								{
									string s=lo.name_[k].ToString();
									g.SetColor(0,0,0);
									g.DrawString(s,nx,ny+1);
									g.SetColor(0xff,0xff,0xff);
									g.DrawString(s,nx,ny);
									
									nx+=g.StringWidth(s);
								}
								
								g.PopFont();
								
								// Cost row along the bottom: medal cost at the right, point cost
								// and ticket stock at the left. Number style 38 or 41 is picked by
								// whether the player holds enough, e.g. 3 medals against a cost of
								// 5 picks 41.
								nx=x2+rx-4;
								ny=y2+ry-3;
								
								// The 0.8 scale pushed here stays on for all cost figures and is
								// popped after the ticket; the inner 0.5 scale covers only the
								// medal icon.
								g.PushMatrix(Matrix.Scale(0.8f,0.8f, 0,0));
								g.PushMatrix(Matrix.Scale(0.5f,0.5f, 0,0));
								apdat_.resCom_.DrawSebAnchor(g, nx-12,ny, 145,1,68);
								g.PopMatrix();
								
								apdat_.DrawNumImage(g, (apdat_.GetMedal()>=lo.GetMedalCost())?38:41, lo.GetMedalCost(), nx-10,ny, 0,64);
								
								nx=x2+2;
								// Point cost is shown only when non-zero and is compared against
								// save_.ints[15].
								if(lo.GetPointCost()>0)
								{
									apdat_.resCom_.DrawSebAnchor(g, nx,ny, 106,0,64);
									apdat_.DrawNumImage(g, (((int)apdat_.save_.ints[15])>=lo.GetPointCost())?38:41, lo.GetPointCost(), nx+11,ny, 0,64);
								}
								
								// Ticket icon and count appear only when the lot has a ticket and
								// at least one is in stock.
								data.ItemData id=lo.GetTicket();
								if(id!=null && id.GetStock()>0)
								{
									apdat_.DrawIcon(g, nx-1,ny-11, id, false);
									
									apdat_.DrawNumImage(g, 38, id.GetStock(), nx+11,ny, 0,64);
								}
								
								// Pops the 0.8 scale; the clip is cleared next so the free badge
								// can overlap the card border.
								g.PopMatrix();
								
								g.ClearClip();
								
								// 無料のマーク
								if(lo.free_)
								{
									// Free lots get a badge at the picture centre, drawn at half
									// scale from two frames of the same sprite.
									int nx2=x2+rx/2;
									int ny2=y2+ry/2;
									g.PushMatrix(Matrix.Scale(0.5f,0.5f, 0,0));
									float r2=1f;
									g.PushMatrix(Matrix.Scale(r2,r2,0,0));
									apdat_.resGame_.DrawSeb(g, nx2,ny2, 98,0);
									g.PopMatrix();
									apdat_.resGame_.DrawSeb(g, nx2,ny2, 98,1);
									g.PopMatrix();
								}
							}
						}
					}
				}
				
				// In interactive mode a resident and a speech bubble below the box ask which
				// lottery to draw; the bubble spans from x2 to the right edge.
				if(mode_==1)
				{
					y=GetBoxFooterY(rect[8]);
					apdat_.DrawResident(g, rect[9]+8, y+16, 1, 1,apdat_.characters_[10]);
					
					int x2=rect[9]+20;
					int w=rect[7]-x2;
					
					apdat_.DrawSideFukidashi(g, x2,y-3, w);
					g.SetColor(0x1e,0x1e,0x1e);
					g.DrawString(LT("どのくじを引きますか？"), x2+8,y);
				}
				
			}
			else if(type_==TYPE_LOTTERY)
			{
				// Lottery drawing scene. mode_ 0 fades in from black and 99 fades out, 1 is the
				// purchase window, 2 and 3 show the pull button, 4 an item popup, 5 and 6 the
				// result window. Sticks come from qlist1_, prize capsules from ary1_ and effects
				// from ary2_.
				data.LotData lo=lot_;
				
				// First 10 frames of mode 0: only the previous dialog_ is redrawn, forced visible,
				// under a darkening black overlay; the scene is not drawn until the screen is
				// covered.
				if(mode_==0 && frame_<10)
				{
					if(dialog_!=null)
					{
						dialog_.forceDraw_=true;
						dialog_.Draw(g);
						dialog_.forceDraw_=false;
					}
					
					g.SetColor(0x00,0x00,0x00, Graph.Easing(0,255, 10,frame_,0));
					g.FillRect(0,GameForm.VIEW_Y,view_.GetGameWidth(),view_.GetGameHeight()-GameForm.VIEW_Y);
					
					return;
				}
				// From frame 10 of mode 99 only the lightening black overlay is drawn and the
				// scene is skipped; frames 0-9 draw the scene and darken it at the end of this
				// branch.
				if(mode_==99 && frame_>=10)
				{
					g.SetColor(0x00,0x00,0x00, Graph.Easing(255,0, 5,frame_-10,0));
					g.FillRect(0,GameForm.VIEW_Y,view_.GetGameWidth(),view_.GetGameHeight()-GameForm.VIEW_Y);
					
					return;
				}
				
				
				bool isActive=Active();
				
				
				// During the fade-in touch registration is switched off and isActive is forced
				// false, so no controls or touch regions are drawn before mode 1.
				if(mode_==0)
				{
					view_.SetTouchRegistEnable(false);
					isActive=false;
				}
				
				
				Seb seb=apdat_.resLottery_.seb[0];
				
				int x=0;
				
				int y=GameForm.VIEW_Y;
				
				int w=view_.GetGameWidth();
				int h=view_.GetGameHeight()-y;
				
				// ty is the top of the counter sprite, placed so its bounding rect rests on the
				// bottom of the screen; sticks, capsules and effects are all positioned from it.
				int ty=view_.GetGameHeight()-seb.GetBoundingRect(1)[3];
				
				g.PushClip(x,y,w,h);
				
				int ly=ty;
				
				apdat_.resLottery_.DrawSeb(g, 0,ly, 0,1);
				
				// Backdrop: sprite 0's first image is stretched across the full width from VIEW_Y
				// to just below the counter top, with its source height passed through ClampMax
				// against the sprite height id[5].
				int[] id=seb.GetSprite(0,0);
				int h2=ly+3-GameForm.VIEW_Y;
				h2=main.AppData.ClampMax(h2,id[5]);
				g.DrawScaledImage(apdat_.resLottery_.img[id[1]], 0,GameForm.VIEW_Y, view_.GetGameWidth(),ly+3-GameForm.VIEW_Y, id[2],id[3],id[4],h2);
				
				// The last stick's x offset plus one is the width of the stick row, which is
				// centred in the view; each entry's vs[0] is its offset from the row's left end.
				int lx=qlist1_[qlist1_.Length-1][0]+1;
				int x2=x+w/2-lx/2;
				int ry=ty+6;
				for(int i=0;i<qlist1_.Length;i++)
				{
					int[] vs=qlist1_[i];
					
					int tx=x2+vs[0];
					
					apdat_.resLottery_.DrawSeb(g, tx,ry, 15);
				}
				
				// Sticks drawn in mode 2 and later sit 3 pixels above the holes.
				ry-=3;
				
				if(mode_>=2)
				{
					for(int j=0;j<qlist1_.Length;j++)
					{
						int[] vs=qlist1_[j];
						int x1=x2+vs[0];
						
						if(mode_==2)
						{
							// In mode 2 the sticks fade in with frame_.
							int r=bririlin.unity.graph.Graph.Easing(0,255, 5,frame_,0);
							g.SetRenderMode(1,r,255-r);
						}
						
						// vs[1] is the stick's pull counter: 5 or less uses the resting frame,
						// above that the pulled frame, and ls sets how far it has risen. vs[2]==1
						// shifts to the alternate frames (offset 3). vs[3]==1 marks a winning
						// stick, and with a rare lot paper2 adds a second pass in render mode
						// (1,128,255).
						int ls=vs[1]-5;
						bool paper2=(vs[3]==1 && lo.rare_>0);
						
						// Sprite set 8 for type_ 0 lots, 13 for type_ 1.
						int u=(lo.type_==0)?8:13;
						
						int v=(vs[2]==1)?3:0;
						
						apdat_.resLottery_.DrawSeb(g, x1,ry, u,v+((ls<=0)?0:1));
						if(paper2)
						{
							g.PushRenderMode(1,128,0xff);
							apdat_.resLottery_.DrawSeb(g, x1,ry, u,v+((ls<=0)?0:1));
							g.PopRenderMode();
						}
						
						
						// The string runs from ty4 down to ty3, th pixels tall; once pulled, ty3
						// eases up by th+5 over ls. The string image is frame v+2, stretched over
						// th with its source height passed through ClampMax against id[5].
						int ty3=ry-16;
						int th=ty3-GameForm.VIEW_Y;
						if(ls>0)
						{
							ty3=Graph.Easing(ty3,ty3-th-5, 3, ls,-80);
						}
						
						id=apdat_.resLottery_.seb[u].GetSprite(v+2,0);
						int ty4=ty3-th;
						int h3=main.AppData.ClampMax(th,id[5]);
						g.DrawScaledImage(apdat_.resLottery_.img[id[1]],x1+id[6],ty4, id[4],th, id[2],id[3],id[4],h3);
						if(paper2)
						{
							g.PushRenderMode(1,128,0xff);
							g.DrawScaledImage(apdat_.resLottery_.img[id[1]],x1+id[6],ty4, id[4],th, id[2],id[3],id[4],h3);
							g.PopRenderMode();
						}
						
						// Resting sticks get 16 more pixels of rope for the shine effect, which
						// only winning sticks (vs[3]==1) spawn.
						int ropeH=th;
						if(ls<=0) { ropeH+=16; }
						if(vs[3]==1)
						{
							AddShineRopeEffect(x1, ty4, ropeH, lo.type_==1);
						}
						
						if(mode_==2) { g.SetRenderMode(); }
						
						
						// Sticks whose index main.Util.Search finds in list2_ get label sprite 9
						// above them.
						if(mode_>=2 && main.Util.Search(list2_,j,0,-1)!=-1)
						{
							int wx=x1+1;
							int wy=ry-19;
							float s2=0.67f;
							// Label frame c is 1 normally, 0 once list1_[3] reaches 5, plus 2 for
							// type_ 1 lots.
							int c=1;
							if(list1_[3]>=5) { c=0; }
							if(lo.type_==1) { c+=2; }
							
							// Opacity is full until mode 4, fades in mode 4 as list1_[3] passes
							// 20, and is zero beyond mode 4, which skips the label.
							int al=255;
							if(mode_>4)
							{
								al=0;
							}
							else if(mode_==4)
							{
								al=Graph.Easing(255,0, 5,list1_[3]-20,0);
							}
							
							if(al>0)
							{
								if(al!=255) {
									g.SetRenderMode(1,al,255-al);
								}
								
								// In mode 2 the label flies in: scale from 2 down to 0.67 and
								// position from (120, below the screen) to the stick, under a
								// white blend that fades off.
								if(mode_==2)
								{
									s2=Graph.Easing(2f,s2,8f,(float)frame_,80f);
								}
								
								g.PushMatrix(Matrix.Scale(s2,s2,0,0));
								
								if(mode_==2)
								{
									wx=Graph.Easing(120,wx,8,frame_,80);
									wy=Graph.Easing(view_.GetGameHeight()+5,wy,8,frame_,80);
									g.PushBlendMode(1,0xff,0xff,0xff, Graph.Easing(255,0, 8,frame_,80));
								}
								
								apdat_.resLottery_.DrawSeb(g, wx,wy, 9, c);
								g.PopMatrix();
								
								if(mode_==2)
								{
									g.PopBlendMode();
								}
								
								if(al!=255) {
									g.SetRenderMode();
								}
							}
						}
					}
				}
				
				
				// Resident beside the counter, alternating two frames every 11 loopCounter_ ticks.
				apdat_.DrawResident(g, 12, ry+5, 2, (loopCounter_/11)%2, apdat_.characters_[10]);
				
				// Foreground sprite 2 stretched over the whole view after the sticks, so they sit
				// behind it.
				id=seb.GetSprite(2,0);
				h2=view_.GetGameHeight()-GameForm.VIEW_Y;
				h2=main.AppData.ClampMax(h2,id[5]);
				g.DrawScaledImage(apdat_.resLottery_.img[id[1]], 0,GameForm.VIEW_Y, view_.GetGameWidth(),view_.GetGameHeight()-GameForm.VIEW_Y, id[2],id[3],id[4],h2);
				
				
				
				// ty2 is the floor line for capsules and effects, 40 below the counter top.
				int ty2=ty+40;
				// ary2_ effects of kind 1 are drawn here, behind the capsules; kinds 0 and 2 come
				// after them. Each entry is {kind, timer, x, y, height}, with height subtracted
				// from y.
				if(ary2_!=null)
				{
					for(int i=0;i<((java.util.Vector<object>)ary2_).Size();i++)
					{
						int[] st=(int[])((java.util.Vector<object>)ary2_).ElementAt(i);
						if(st[0]==1)
						{
							int t=st[1];
							int x1=st[2];
							int y1=st[3]-st[4];
							// Scale and alpha ease in over 8 steps of the timer.
							float r=main.Util.Easing2(0f,1f,8f, (float)t, 40f);
							int al=main.Util.Easing2(0,255,8, t, 40);
							
							g.PushMatrix(Matrix.Scale(r,r,0,0));
							g.SetRenderMode(1,al,255);
							apdat_.resLottery_.DrawSeb(g, x1,y1, 6,0);
							
							g.SetRenderMode();
							g.PopMatrix();
						}
					}
				}
				
				
				// Prize capsules: each ary1_ entry is {DataPack, int[] state, cached Fighter}.
				// state[0] is the phase (0 skips it), state[1] and state[2] the offsets from the
				// centre and floor, state[3] the lift, state[7] a phase timer and
				// state[8]/state[9] sprite and frame.
				if(ary1_!=null)
				{
					for(int i=0;i<((java.util.Vector<object>)ary1_).Size();i++)
					{
						object[] ss=(object[])((java.util.Vector<object>)ary1_).ElementAt(i);
						game.DataPack dp=(game.DataPack)ss[0];
						int[] st=(int[])ss[1];
						
						if(st[0]==0) {
							continue;
						}
						
						int px=x+w/2+st[1];
						
						int t=st[3];
						
						// a3 fades the floor shadow as the capsule rises.
						int a3=Graph.Easing(200,0, 150, t,0);
						
						// Airplane prizes (type_ 2) are containers drawn as shadow, floor, plane,
						// then wall, so the plane appears inside. rm goes to DrawContainerWall:
						// 100 in phase 3, eased from 0 toward 100 in phases 4 and 5 once state[7]
						// passes 20 (over 10 and 30 steps).
						if(dp.type_==2)
						{
							int y2=ty2+22+st[2];
							
							if(t>0) {
								g.SetRenderMode(1,a3,255-a3);
								DrawContainerShadow(g, px,y2,dp);
								g.SetRenderMode();
							}
							
							int rm=0;
							if(st[0]==3)
							{ rm=100; }
							else if(st[0]==4)
							{
								rm=Graph.Easing(0,100, 10, st[7]-20, -80);
							}
							else if(st[0]==5)
							{
								rm=Graph.Easing(0,100, 30, st[7]-20, -80);
							}
							
							DrawContainerFloor(g, px,y2-t,st[9]);
							
							// From phase 3 on the plane is rendered; t2 is forced high in phase 3
							// so it always shows there.
							if(st[0]>=3)
							{
								int t2=st[7];
								if(st[0]==3) { t2=1000; }
								game.Airplane plane=dp.GetPlane();
								if(t2>0)
								{
									int zx=px;
									int zy=y2-t-6+plane.GetData().containerOffset_;
									
									float dz=0;
									bool g3=true;
									// In phase 5 the plane waits until state[7] reaches 56
									// (20+36), then its depth dz eases from 40 to 0.
									if(st[0]==5)
									{
										g3=false;
										t2=st[7]-20-36;
										if(t2>=0)
										{
											dz=Graph.Easing(40f,0f, 40f, (float)t2, 20f);
											g3=true;
										}
									}
									if(g3)
									{
										// The Fighter is built on first use and stored back into
										// ss[2], so later frames reuse it instead of initialising
										// it again.
										game.Fighter fighter=(game.Fighter)ss[2];
										if(fighter==null) {
											fighter=new game.Fighter();
											
											fighter.Init(2, plane, 0, (data.Character)null, 100, 0, 100, true, 0);
											ss[2]=fighter;
										}
										
										fighter.SetPosition(zx,zy, dz);
										
										// Rendered through z-sort list 0, which is cleared, filled
										// by Render and drawn at once, so nothing else queued
										// there survives this call.
										apdat_.ClearZSortObjects(0);
										fighter.Render(0, 0);
										apdat_.DrawZSortObjects(g, 0,false);
									}
									
									id=apdat_.resLottery_.seb[2].GetSprite(st[9],1);
									
									int cx11=y2-t+id[7]+id[5]-6;
									
									// quality_ stars are laid out 10 pixels apart and centred: 3
									// stars sit at zx-10, zx and zx+10, in local coordinates
									// scaled by 0.67.
									int glitter=plane.quality_;
									if(glitter>0)
									{
										g.PushMatrix(Matrix.Scale(0.67f,0.67f,0,0));
										g.BeginLocalCoordination(ref zx,ref cx11);
										
										apdat_.resCom_.DrawSebAnchor(g, zx,cx11, 148, 0,66);
										
										for(int o=0;o<glitter;o++)
										{
											int stw=10;
											
											int sx3=zx-(glitter-1)*stw/2 +o*stw;
											int sy3=cx11-3;
											apdat_.resCom_.DrawSebAnchor(g, sx3,sy3, 73, 0,66);
										}
										
										g.EndLocalCoordination();
										g.PopMatrix();
									}
								}
							}
							
							DrawContainerWall(g, px,y2-t,st[9],rm);
							
							// Phase 4 plays sprite 4 at half the rate of state[7] from 20 on and
							// stops after its last frame.
							if(st[0]==4 && st[7]>=20)
							{
								id=apdat_.resLottery_.seb[2].GetSprite(st[9],1);
								int dd=(st[7]-20)/2;
								if(0<=dd && dd<apdat_.resLottery_.seb[4].GetMaxFrame())
								{
								apdat_.resLottery_.DrawSeb(g, px,(y2-t+id[7]+id[5]/2), 4, dd);
								}
							}
							// Phase 5 burst from state[7]==23: two layers of sprite 3, the first
							// scaled by ds2 and rotated by dd2*4, the second scaled by r2. Both
							// grow over 36 steps and then shrink over 8.
							if(st[0]==5 && st[7]>=23)
							{
								id=apdat_.resLottery_.seb[2].GetSprite(st[9],1);
								int dd2=st[7]-23;
								int dx=px;
								int dy=y2-t+id[7]+id[5]/2;
								
								float ds=(dd2)*4;
								float ds2=0f;
								float ds3=1f;
								int da=0;
								if(dd2<36)
								{
									ds2=Graph.Easing(0f,ds3, 16f, (float)dd2, 80f);
									da=Graph.Easing(0,0xff, 8,dd2,80);
								}
								else
								{
									ds2=Graph.Easing(ds3,0f, 8f, (float)(dd2-36), -80f);
									da=Graph.Easing(0xff,0, 8, dd2-36, -80);
								}
								
								float r2=0f;
								float r3=1.6f;
								int a2=0;
								if(dd2<36)
								{
									r2=Graph.Easing(0f,r3, 30f, (float)dd2, 80f);
									a2=Graph.Easing(0,0xff, 8,dd2,80);
								}
								else
								{
									r2=Graph.Easing(r3,0f, 8f, (float)(dd2-36), -80f);
									a2=Graph.Easing(0xff,0, 8, dd2-36, -80);
								}
								
								Matrix m=Matrix.Scale(ds2,ds2*1.3f,0,0);
								m.PreRotate(ds,0,0);
								g.PushMatrix(m);
								g.SetRenderMode(1,a2,0xff);
								apdat_.resLottery_.DrawSeb(g, dx,dy, 3,0);
								g.SetRenderMode();
								g.PopMatrix();
								g.PushMatrix(Matrix.Scale(r2,r2*1.3f,0,0));
								g.SetRenderMode(1,a2,0xff);
								apdat_.resLottery_.DrawSeb(g, dx,dy, 3,1);
								g.SetRenderMode();
								g.PopMatrix();
								
								// Rare planes show their rarity badge from 10 steps after the
								// burst peak. It squashes from (3,0) to (0.67,0.67) under a fading
								// white blend, then switches to the shining variant after 10 more
								// steps.
								int rr=dp.GetPlaneData(true).rare_;
								if(rr>0)
								{
									int vv=st[7]-20-36-10;
									if(vv>=0)
									{
										float sd=Graph.Easing(3f,0.67f, 10f, (float)vv,-80f);
										float sd2=Graph.Easing(0f,0.67f, 10f, (float)vv, 80f);
										
										int g2=Graph.Easing(0xff,0, 10, vv,-80);
										g.PushBlendMode(1,0xff,0xff,0xff,g2);
										
										float py=y2-80;
										
										g.PushMatrix(Matrix.Scale(sd,sd2, 0,0));
										if(vv<10)
										{
											apdat_.resGame_.DrawSeb(g, px,py, 31,rr-1);
										}
										else
										{
											apdat_.DrawSebShine(g, px, py, apdat_.resGame_.seb[31],rr-1, vv-8, 2.0f);
										}
										g.PopMatrix();
										
										g.PopBlendMode();
									}
								}
							}
						}
						else
						{
							// Parts and items: a ball sprite (11 for type_ 10, 12 otherwise) plus
							// capsule sprite state[8]. Its frame gains 1 once open, meaning phase
							// 2 after state[7] passes 10, or phase 3 and later.
							int y2=ty2+20+st[2];
							
							g.SetRenderMode(1,a3,255-a3);
							if(dp.type_==10)
							{
								apdat_.resLottery_.DrawSeb(g, px,y2, 11);
							}
							else
							{
								apdat_.resLottery_.DrawSeb(g, px,y2, 12);
							}
							g.SetRenderMode();
							
							int i3=0;
							if((st[0]==2 && st[7]>10)||st[0]>=3)
							{
								i3=1;
							}
							
							apdat_.resLottery_.DrawSeb(g, px,y2-t, st[8],st[9]+i3);
							if(st[0]>=2)
							{
								// Once open, the prize icon rises out of the capsule: its height
								// eases toward 40 over the first 10 steps, clipped so it only
								// shows above the rim at rh.
								int t2=st[7]-10;
								if(st[0]==3) { t2=100; }
								
								if(t2>0)
								{
									int rh=y2-t-19;
									if(dp.type_==10)
									{
										rh=y2-t-17;
									}
									
									g.ClipRect(0, rh-240, 240, 240, true);
									
									int cx2=px;
									int cy2=y2-t;
									
									int th=40;
									th=main.Util.Easing2(0,th, 16, main.AppData.ClampMax(t2,10), 80);
									
									int ww=0;
									if(dp.type_==10)
									{
										ww=14;
										
										apdat_.DrawIcon(g, cx2-ww/2,cy2-th-ww/2, dp.GetItem(), false, true);
									}
									else if(dp.type_==0)
									{
										ww=16;
										apdat_.DrawIcon(g, cx2-ww/2,cy2-th-ww/2, dp.GetParts(), false,true, true,true, (game.Airplane)null);
									}
									
									g.PopClip();
									
									// Phase 2 adds sprite 154 on the icon from step 12 until its
									// frames run out.
									if(st[0]==2 && t2>=12)
									{
										int t22=t2-12;
										if(t22<apdat_.resCom_.seb[154].GetMaxFrame())
										{
											apdat_.resCom_.DrawSeb(g, cx2,cy2-th, 154,t22);
										}
									}
								}
							}
						}
					}
				}
				
				// Effects over the capsules: kind 0 plays sprite 58 at half the timer rate,
				// relative to the view centre and floor, doubled in scale for type_ 1 lots; kind 2
				// is sprite 5 shrinking over 5 steps.
				if(ary2_!=null)
				{
					for(int i=0;i<((java.util.Vector<object>)ary2_).Size();i++)
					{
						int[] st=(int[])((java.util.Vector<object>)ary2_).ElementAt(i);
						
						if(st[0]==0)
						{
							int it=st[1]/2;
							
							if(it<apdat_.resCom_.seb[58].GetMaxFrame())
							{
								int cx2=x+w/2;
								int cy2=0;
								
								bool b1=(lot_.type_ == 1);
								
								if(b1)
								{
									cy2=ty2+35;
									
									Matrix m=new Matrix();
									m.SetScale(2,2,0,0);
									g.PushMatrix(m);
								}
								else
								{
									cx2-=8;
									cy2=ty2+22;
								}
								
								int x1=cx2+st[2];
								int y1=cy2+st[3]-st[4];
								apdat_.resCom_.DrawSeb(g, x1,y1, 58,it);
								if(b1)
								{
									g.PopMatrix();
								}
							}
						}
						else if(st[0]==2)
						{
							int t=st[1];
							int x1=st[2];
							int y1=st[3]-st[4];
							
							float r=Graph.Easing(1f,0f, 5f, (float)t, -40f);
							int al=main.Util.Easing2(255,0, 5,t,-40);
							
							g.PushMatrix(Matrix.Scale(r,r,0,0));
							apdat_.resLottery_.DrawSeb(g, x1,y1, 5,0);
							g.PopMatrix();
						}
					}
				}
				
				// Ends the view clip pushed before the backdrop, so the UI below may draw over the
				// header.
				g.PopClip();
				
				// With thState_ non-zero only DrawConnecting is shown, and that is skipped for
				// thMode_ 23.
				if(thState_==0)
				{
					// The purchase window appears only in mode 1 while the form is active.
					if(mode_==1 && isActive)
					{
						apdat_.frmGame_.DrawMedalPoint(g);
						
						apdat_.resGame_.DrawSeb(g, 0,GameForm.VIEW_Y, 54,1);
						// Header counter: for airplane lots it shows owned airplanes plus the
						// selected row's quantity against GetAirplaneMax, otherwise stored items
						// plus that quantity against GetStoreItemMax. The count switches to style
						// 177 or 179 when it would exceed the limit. Figures go right to left,
						// e.g. a max of 30 with nh 8 moves z2 left by 2*8+1=17.
						if(lo.type_==1)
						{
							int nh=8;
							apdat_.resGame_.DrawSeb(g, 0,GameForm.VIEW_Y+1, 55,2);
							
							int z2=66;
							
							int zb=((java.util.Vector<object>)apdat_.airplanes_).Size()+qlist3_[selects_[1]][1];
							
							apdat_.DrawNumImage(g, 176,apdat_.GetAirplaneMax(), z2,GameForm.VIEW_Y+4, 0,4);
							z2-=main.Util.GetNumFigures(apdat_.GetAirplaneMax())*nh+1;
							apdat_.resCom_.DrawSebAnchor(g, z2,GameForm.VIEW_Y+4, 176,10,4);
							z2-=nh+1;
							apdat_.DrawNumImage(g, (zb<=apdat_.GetAirplaneMax())?176:177,zb, z2,GameForm.VIEW_Y+4, 0,4);
						}
						else
						{
							int nh=7;
							apdat_.resGame_.DrawSeb(g, 4,GameForm.VIEW_Y+1, 55,0);
							int z=77;
							apdat_.DrawNumImage(g, 178,apdat_.GetStoreItemMax(), z,GameForm.VIEW_Y+5, 0,4);
							
							int z3=apdat_.GetStoreItemNum()+qlist3_[selects_[1]][1];
							
							z-=main.Util.GetNumFigures(apdat_.GetStoreItemMax())*nh+1;
							apdat_.resCom_.DrawSebAnchor(g, z,GameForm.VIEW_Y+5, 178,10,4);
							
							z-=nh+1;
							apdat_.DrawNumImage(g, (z3<=apdat_.GetStoreItemMax())?178:179,z3, z,GameForm.VIEW_Y+5, 0,4);
						}
						
						// The window is laid out in a 240x240 space centred in the view, popped
						// after the Start buttons.
						g.PushOrigin((view_.GetGameWidth()-240)/2,(view_.GetGameHeight()-240)/2, false);
						int[] rect=DrawWindow(g,220,180,lo.name_, 4,8,4,0);
						
						int sx=rect[0]+3;
						
						
						int lw=70;
						
						// hx/hw span the sample area, lw is its height and hy the baseline the
						// samples stand on.
						int hx=rect[3]-1;
						int hw=rect[4]+2;
						
						
						int y2;
						int hl=lw-11;
						int hy=sx+hl-15;
						DrawHanger(g, hx,sx,hw,lw,hy, 0.5f,false);
						
						g.SetColor(52,41,35);
						g.FillRect(hx,sx+lw,hw,1f);
						
						g.PushClip(hx,sx,hw,lw);
						
						// The sample carousel takes three passes over the same three slots:
						// prizes, then the dark mask and frame, then rarity, name and new mark, so
						// labels stay above the mask. Each slot runs 10 frames behind the previous
						// one, and its alpha e fades in over its first 5 frames and out after 115.
						for(int i=0;i<3;i++)
						{
							int e=255;
							int sn=lotSampleFrame_-i*10;
							if(sn<5)
							{
								e=Graph.Easing(0,255, 5,sn,80);
							}
							if(sn>115)
							{
								e=Graph.Easing(255,0, 5,sn-115,-80);
							}
							
							if(e==0) {
								continue;
							}
							
							// Three equal columns of the sample area; area[2] serves as the column
							// centre and area[0]/area[1] as its edges.
							int[] area=apdat_.GetEvenlyDivisionArea(hx,hx+hw, 0, i, 3);
							
							int cx=area[2];
							int maxw=50;
							
							// An index of -1 leaves the slot empty.
							if(lotSampleIndices_[i]==-1) {
								continue;
							}
							
							game.DataPack dp=lotSampleItems_[lotSampleIndices_[i]];
							if(dp.type_==2)
							{
								game.Airplane plane=dp.GetPlane();
								// Planes wider than 50 pixels are scaled to fit: a render width of
								// 80 gives scale 50*100/80=62 percent. ox recentres the render
								// rect on the column, one pixel further left for propeller planes.
								int[] rr=game.Fighter.GetRenderRect(plane.GetShapePattern(0), 2, 1f, 0f, false);
								int scale=100;
								if(rr[2]*scale/100>maxw)
								{
									scale=java.lang.JMath.Abs(maxw*100/rr[2]);
								}
								int ox=-(rr[0]+rr[2]/2)*scale/100;
								if(plane.GetData().isPropeller_)
								{
									ox--;
								}
								apdat_.DrawAirplane(g, cx+ox, hy, 0, 2, plane, 0, (data.Character)null, 3, scale, true, 0, false);
							}
							else if(dp.type_==0)
							{
								game.Parts parts=dp.GetParts();
								if(parts.IsArms())
								{
									apdat_.DrawCart(g, cx, hy, parts, true);
								}
								else
								{
									apdat_.DrawIcon(g, cx-8, hy-16, parts.GetData(), false, (game.Airplane)null);
								}
							}
							else if(dp.type_==10)
							{
								game.Item item=dp.GetItem();
								apdat_.DrawIcon(g, cx-7, hy-14, item, false, true);
							}
						}
						
						for(int i=0;i<3;i++)
						{
							int e=255;
							int sn=lotSampleFrame_-i*10;
							if(sn<5)
							{
								e=Graph.Easing(0,255, 5,sn,80);
							}
							if(sn>115)
							{
								e=Graph.Easing(255,0, 5,sn-115,-80);
							}
							
							int[] area=apdat_.GetEvenlyDivisionArea(hx,hx+hw, 0, i, 3);
							
							// Outside the frame width bw the column gets a 184-alpha mask; while
							// the slot fades, its middle is darkened too, in proportion to 255-e
							// eased in two halves.
							int bw=apdat_.resLottery_.seb[20].GetBoundingRect()[2];
							
							g.SetColor(0,0,0,184);
							g.FillRect(area[0],sx,area[2]-bw/2-area[0],lw);
							g.FillRect(area[2]+bw/2,sx,area[1]-(area[2]+bw/2),lw);
							
							if(e!=255)
							{
								int a=255-e;
								if(a<128)
								{
									a=Graph.Easing(0,200, 128, a,60);
								}
								else
								{
									a=Graph.Easing(200,255, 128, a-128,50);
								}
								g.SetColor(0,0,0,184*a/255);
								g.FillRect(area[2]-bw/2,sx,bw,lw);
							}
							
							if(e!=0)
							{
								g.PushRenderMode(1,e,255-e);
								apdat_.resLottery_.DrawSeb(g, area[2]-bw/2,sx, 20, 0);
								g.PopRenderMode();
							}
						}
						
						for(int i=0;i<3;i++)
						{
							int e=255;
							int sn=lotSampleFrame_-i*10;
							if(sn<5)
							{
								e=Graph.Easing(0,255, 5,sn,80);
							}
							if(sn>115)
							{
								e=Graph.Easing(255,0, 5,sn-115,-80);
							}
							
							if(e==0) {
								continue;
							}
							
							int[] area=apdat_.GetEvenlyDivisionArea(hx,hx+hw, 0, i, 3);
							
							string cname="";
							int crare=0;
							bool isNew=false;
							
							if(lotSampleIndices_[i]==-1) {
								continue;
							}
							
							game.DataPack dp=lotSampleItems_[lotSampleIndices_[i]];
							if(dp.type_==2)
							{
								game.Airplane plane=dp.GetPlane();
								crare=plane.GetData().rare_;
								cname=plane.GetData().GetName();
								
								isNew=!plane.GetData().isAcquire_;
							}
							else if(dp.type_==0)
							{
								game.Parts part=dp.GetParts();
								crare=part.GetData().rare_;
								cname=part.GetData().name_;
								
								isNew=part.GetData().haveCount_==0;
							}
							else if(dp.type_==10)
							{
								game.Item item=dp.GetItem();
								
								crare=item.GetData().rare_;
								cname=item.GetData().GetName();
							}
							
							// Rarity badge flashes white during the slot's frames 5-9, then
							// follows its alpha.
							if(crare>0 && sn>=5)
							{
								if(sn<10)
								{
									g.PushBlendMode(1,0xff,0xff,0xff, Graph.Easing(255,0, 5,sn-5,-80));
								}
								else
								{
									g.PushRenderMode(1,e,255-e);
								}

								g.PushMatrix(Matrix.Scale(0.25f,0.25f,0,0));
								apdat_.resGame_.DrawSeb(g, area[2],sx+8, 31,crare-1);
								g.PopMatrix();
								if(sn<10)
								{
									g.PopBlendMode();
								}
								else
								{
									g.PopRenderMode();
								}
							}
							
							g.PushFont(8);
							
							g.SetColor(0xff,0xff,0xff,e);
							g.DrawString(cname,area[2],sx+hl-8, 2);
							
							g.PopFont();
							
							if(isNew)
							{
								g.PushRenderMode(1,e,255-e);
								apdat_.DrawNew(g, area[2],sx+hl-13, 2, 0.67f);
								g.PopRenderMode();
							}
						}
						g.PopClip();
						
						// 取説
						y2=sx+lw-6;
						// Explanation bubble below the samples; the lines of lot_.explain_ take
						// turns every 60 frames.
						apdat_.DrawResident(g, rect[9]+8, y2+16, 1, 1, apdat_.characters_[10]);
						
						int hx2=rect[9]+20;
						apdat_.DrawSideFukidashi(g, hx2,y2-3, rect[7]-hx2);
						
						int ex2=hx2+8;
						int ew2=rect[7]-8-ex2;
						
						g.PushFont(10);
						
						g.SetColor(0x25,0x23,54);
						g.DrawString(lot_.explain_[lotSampleCount_/60], ex2,y2+1);
						
						g.PopFont();
						
						// lotSampleCount_ advances once per draw and wraps when every line has had
						// 60 frames: with 3 lines it counts 0-179 and shows line
						// lotSampleCount_/60.
						lotSampleCount_=(lotSampleCount_+1)%(lot_.explain_.Length*60);
						
						g.PushFont(10);
						
						
						// The quantity box starts 10 below the samples; rect[6] and rect[11] are
						// overwritten with its top and height for the rows below.
						y2=sx+lw+10;
						int by=rect[8]-(y2);
						rect[6]=y2;
						rect[11]=by;
						
						apdat_.DrawBox(g, rect[9],y2, rect[7],rect[8]);
						
						if(qlist3_.Length>1)
						{
							g.SetColor(main.AppData.COLOR_RULED_LINE);
							g.DrawLine(rect[9]+3, y2+by/2, rect[7]-3, y2+by/2, 1);
						}
						
						
						
						// Each qlist3_ row is {currency, quantity}: 0 points (save_.ints[15]), 1
						// medals, 2 tickets. Rows are half the box height apart around its centre:
						// with two rows and by=60 their tops are rect[6]+9 and rect[6]+39.
						for(int j=0;j<qlist3_.Length;j++)
						{
							y2=rect[6]+by/2 -(qlist3_.Length-1)*(by)/4 +j*by/2 - 6;
							
							int zbx=qlist3_[j][0];
							int zby=qlist3_[j][1];
							
							// cost is the unit cost times the quantity and mx what the player
							// holds; the figure switches to style 41 when mx falls short. zbz is
							// the largest quantity the arrows allow.
							int cost=0;
							int mx=0;
							int zbz=lo.GetMaxCount();
							if(zbx==0) {
								cost=lo.GetPointCost()*zby;
								mx=(int)apdat_.save_.ints[15];
							}
							else if(zbx==1) {
								cost=lo.GetMedalCost()*zby;
								mx=(int)apdat_.GetMedal();
							}
							else if(zbx==2)
							{
								cost=zby;
								mx=(int)lo.GetTicket().GetStock();
								// Ticket rows are also limited by the ticket stock on hand.
								zbz=main.AppData.ClampMax(zbz,main.AppData.ClampMin(mx,1));
							}
							int zbw=rect[9]+10;
							
							g.PushMatrix(Matrix.Scale(0.8f,0.8f, 0,0));
							if(zbx==0)
							{
								apdat_.resCom_.DrawSeb(g, zbw,y2, 106);
							}
							else if(zbx==1)
							{
								apdat_.resCom_.DrawSeb(g, zbw-2,y2-3, 145);
							}
							else if(zbx==2)
							{
								apdat_.DrawIcon(g, zbw-1,y2-1, lo.GetTicket(), false);
							}
							g.PopMatrix();
							
							
							zbw+=16;
							apdat_.DrawNumImage(g, (mx>=cost)?38:41, cost, zbw,y2-2, 0,0);
							
							zbw+=20;
							g.SetColor(60,100,200);
							if(zbx==0)
							{
								g.DrawString(LT("ptで"),zbw,y2);
							}
							else
							{
								g.DrawString(LT("枚で"),zbw,y2);
							}
							
							zbw=rect[7]-60;
							g.SetColor(60,100,200);
							
							g.DrawString(LT("本"),zbw,y2, 2);
							
							
							zbw-=36;
							
							// selects_[0] picks the column (0 quantity, 1 Start) and selects_[1]
							// the row.
							if(selects_[0]==0 && selects_[1]==j)
							{
								g.SetColor(main.AppData.COLOR_SELECT_BG);
								g.FillRect(zbw-12,y2-2, 24,14);
							}
							
							// The left arrow shows only above 1 and the right only below zbz; both
							// nudge by a pixel every 5 loopCounter_ ticks and carry the row in
							// their touch id.
							if(zby>1) { surface.GameView.AddTouch(g, 27, zbw-18-loopCounter_/5%2, y2+4, apdat_.resCom_.seb[44], 0, 0xf0000|BitUtil.Join((sbyte)0, (sbyte)j)); }
							if(zby<zbz) { surface.GameView.AddTouch(g, 28, zbw+18+loopCounter_/5%2, y2+4, apdat_.resCom_.seb[44], 1, 0xf0000|BitUtil.Join((sbyte)0, (sbyte)j)); }
							apdat_.DrawNumImage(g, 77, "", zby, "", zbw,y2, 0f,2);
							
							g.SetColor(0x00,0x00,0x00);
							
							// Start button for this row; its touch id packs 1 and the row.
							int[] rct=DrawCommand(g,LT("ｽﾀｰﾄ"),rect[7]-10-5,y2, 4, selects_[0]==1 && selects_[1]==j, 5,selects_[0]==1 && selects_[1]==j);
							surface.GameView.AddTouch(g, 3, rct[0],rct[1],rct[2],rct[3], 0xf0000|BitUtil.Join((sbyte)1, (sbyte)j), TouchOption.Create(256).Margin(5,10,10,10));
						}
						g.PopFont();
						
						
						g.PopOrigin();
						
						// Hint line in screen coordinates, on a translucent strip ending at x 120,
						// raised by 28 when the game pad mode is 2.
						g.PushOrigin();
						g.SetOrigin(0,0);
						
						string zhext="";
						// Lots with id_ 0 and 2 each have their own hint; every other id gets the
						// airplane one.
						if(lo.id_==0)
						{
							zhext=LT("ﾁｰﾑのﾗﾝｸによって出る物が変わるよ");
						}
						else if(lo.id_==2)
						{
							zhext=LT("ﾃｸﾉﾛｼﾞｰのﾚﾍﾞﾙによって出るﾊﾟｰﾂが変わるよ");
						}
						else
						{
							zhext=LT("ﾃｸﾉﾛｼﾞｰのﾚﾍﾞﾙによって出る機体が変わるよ");
						}
						
						int zhy=view_.GetGameHeight();
						if(surface.GamePad.GetInstance().mode_==2)
						{
							zhy-=28;
						}
						
						int za=g.StringWidth(zhext);
						g.SetColor(0,0,0,128);
						g.FillRect(120-za-1,zhy-2-1, za+2,12);
						g.PushFont(10);
						g.SetColor(0xff,0xff,0xff);
						g.DrawString(zhext, 120,zhy-2, 66);
						g.PopFont();
						g.PopOrigin();
					}
					else if(mode_==4)
					{
						// Mode 4: the first non-airplane capsule in phase 2 shows its item box,
						// fading in over 10 steps after state[7] reaches 20 and out after step 25;
						// the break keeps it to one box.
						if(ary1_!=null)
						{
							for(int i=0;i<((java.util.Vector<object>)ary1_).Size();i++)
							{
								object[] ss=(object[])((java.util.Vector<object>)ary1_).ElementAt(i);
								game.DataPack dp=(game.DataPack)ss[0];
								int[] st=(int[])ss[1];
								if(dp.type_!=2)
								{
									if(st[0]==2)
									{
										int t2=st[7]-20;
										
										int a2=255;
										if(t2<10)
										{
											a2=Graph.Easing(0,255, 3, t2,0);
										}
										else
										{
											a2=Graph.Easing(255,0, 3, t2-10-15,0);
										}
										if(a2==0) {
											continue;
										}
										
										g.SetRenderMode(1,a2,255-a2);
										
										DrawGetItemBox(g, 120,ty-40,dp,true,2);
										
										g.SetRenderMode();
										break;
									}
								}
							}
						}
						
						surface.GameView.AddTouch(7);
					}
					else if(mode_==5 || mode_==6)
					{
						// Result window only for type_ 0 lots: mode 5 passes frame_, while mode 6
						// counts down from 5 and stops drawing below zero.
						if(lo.type_==0)
						{
							if(mode_==5) {
								DrawGetItemWindow(g,x,y,w,h,frame_,ary1_,true);
							}
							else {
							int f6=5-frame_;
							if(0<=f6) {
								DrawGetItemWindow(g,x,y,w,h,f6,ary1_,true);
							}}
						}
					}
					
					
					// Pull button, sprite 18: it slides up from 80 below in mode 2 and shows frame
					// 1 while touch 35 is held. In mode 3 a hint sprite 19 bobs above it while it
					// is not held, and its touch area is registered with the button position as an
					// argument.
					if(mode_==2||mode_==3)
					{
						bool kus=view_.CheckTouch(35);
						
						int cx=120;
						int cy=view_.GetGameHeight();
						
						if(mode_==2)
						{
							cy=bririlin.unity.graph.Graph.Easing(cy+80,cy, 5, frame_-3, 80);
						}
						apdat_.resLottery_.DrawSeb(g, 120f,cy, 18,kus?1:0);
						
						if(mode_==3)
						{
							if(!kus)
							{
								int d=bririlin.unity.graph.Graph.Easing(0,0xff, 2, frame_,0);
								g.SetRenderMode(1,d,0xff-d);
								apdat_.resLottery_.DrawSeb(g, cx,cy-75+(loopCounter_/4%2*2),19);
								g.SetRenderMode();
							}
						}
						
						if(mode_==3)
						{
							surface.GameView.AddTouch(g, 35, cx-40, cy-50-20, 80, 40, 0, TouchOption.Create().Margin(0,0,0,0).Arg(new int[] { cx,cy }));
						}
					}
				}
				else
				{
					if(thMode_!=23)
					{
						apdat_.DrawConnecting(g, x+w/2,y+h/2);
					}
				}
				
				// Mode 0 from frame 10 lifts the black overlay off the drawn scene; mode 99
				// darkens it during its first 10 frames, and the early returns above take over
				// after that.
				if(mode_==0 && frame_>=10)
				{
					g.SetColor(0x00,0x00,0x00, Graph.Easing(255,0, 5,frame_-10,0));
					g.FillRect(0,GameForm.VIEW_Y,view_.GetGameWidth(),view_.GetGameHeight()-GameForm.VIEW_Y);
				}
				if(mode_==99 && frame_<10)
				{
					g.SetColor(0x00,0x00,0x00, Graph.Easing(0,255, 5,frame_,0));
					g.FillRect(0,GameForm.VIEW_Y,view_.GetGameWidth(),view_.GetGameHeight()-GameForm.VIEW_Y);
				}
			}
			else if(type_==TYPE_TOWN)
			{
				// The town menu window grows 4 pixels per entry in list1_, whose values index
				// CAMPMENUTEXT.
				int ww2=198;
				int hh2=152+list1_.Length*4;
				int[] rect=DrawWindow(g,ww2,hh2,town_.name_, 8,8, 8,0);
				
				int fx=rect[9]+10;
				int fy=GetBoxHeaderY(rect[6]);
				
				fy=rect[6]+40;
				
				// ｷｬﾝﾌﾟの建物
				int[] rct=apdat_.resCom_.seb[188].GetBoundingRect();
				
				// Building picture: sprite 188 frames a clip into which the town's map chip is
				// drawn at double scale.
				int atw=(rct[2]);
				int ath=(rct[3]);
				
				int atx=rect[9]+rect[10]/2-atw/2;
				int aty=rect[6]+5;
				
				apdat_.resCom_.DrawSeb(g, atx,aty, 188);
				
				g.SetClip(atx+3,aty+3, atw-6,ath-6);
				Matrix m=new Matrix();
				m.SetScale(2,2,0,0);
				g.PushMatrix(m);
				
				apdat_.resMapChip_.DrawSeb(g, (atx+atw/2-20),aty+ath-32, town_.mapchip_,town_.GetRenderFrame());
				
				g.PopMatrix();
				g.ClearClip();
				
				int charx=atx;
				int chary=aty+ath-2;
				// The group leader's pilot, when present, stands left of the building; the town's
				// resident with a greeting bubble stands to the right.
				game.@field.FieldUnit f=apdat_.field_.myGroup_.GetLeader();
				if(f!=null && f.fighter_.pilot_!=null)
				{
						apdat_.DrawHuman(g, charx-22,chary, 2, apdat_.GetBodyFrame(2, loopCounter_), f.fighter_.pilot_.id_,0,0, -1);
					
				}
				
				apdat_.DrawResident(g, atx+atw+22,chary, 0,(loopCounter_/11)%2, apdat_.characters_[town_.chara_]);
				
				apdat_.DrawFukidashi(g, atx+atw+22,chary-35, main.AppData.FUKIDASHI_YOUKOSO, frame_);
				
				fy=aty+ath+6;
				apdat_.DrawBox(g, rect[9],fy, rect[7],rect[8]);
				
				int mx=rect[7]-(rect[9]+10);
				fy+=10;
				int x3=rect[7]-10;
				// selx/sely stay at int.MaxValue unless a row is selected, so the cursor after the
				// loop only appears then.
				int selx=int.MaxValue;
				int sely=int.MaxValue;
				for(int i=0;i<list1_.Length;i++)
				{
					int j=list1_[i];
					int c=(select_==i)?main.AppData.COLOR_SELECT_TEXT:main.AppData.COLOR_FONT_BLACK;
					
					if(select_==i)
					{
						g.SetColor(main.AppData.COLOR_SELECT_BG);
						g.FillRect(fx-1,fy-1, mx+2,14);
						selx=fx-8;
						sely=fy+6;
					}
					// Each row registers 0x20000|i, its position in list1_, not the menu entry it
					// shows.
					surface.GameView.AddTouch(g, 3, fx-1,fy-1, mx+2,14, 0x20000|i);
					g.SetColor(c);
					if(j==0)
					{
						int pw=0;
						g.DrawString(CAMPMENUTEXT[j],fx,fy);
						if(select_!=i) {
							g.SetColor(60, 100, 200);
						}
						g.DrawString(LT("発展度"),x3-30,fy, 4);
						
						// Growth is shown divided by 100: 4550 reads as 45%.
						int growth=town_.GetGrowth();
						if(select_!=i) {
							g.SetColor(0x1e,0x1e,0x1e);
						}
						g.DrawString(""+(growth/100)+"%",x3,fy, 4);
					}
					else if(j==1)
					{
						// The refuel row greys out when the amount is zero and shows the cost in
						// red when money is short.
						int amount=GetRefuelSize();
						int cost=GetRefuelCost();
							if(amount==0) {
							g.SetColor(128,128,128);
							}
						g.DrawString(CAMPMENUTEXT[j],fx,fy);
						g.DrawString(amount+"bbl",x3-60,fy, 4);
						if(!apdat_.CheckMoney(cost)) {
							g.SetColor(255,0,0);
						}
						g.DrawString(YEN(cost),x3,fy, 4);
					}
					else
					{
						g.DrawString(CAMPMENUTEXT[j],fx,fy);
					}
					fy+=22;
				}
				
				if(selx!=int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, selx,sely, 2);
				}
			}
			else if(type_==TYPE_ANALYZE)
			{
				// Analysis setup: a lab floor view, a row of item slots from list1_ (-1 means
				// empty), the focused item's success rate, the total cost and a Start button.
				int[] rect=DrawWindow(g,218,186,LT("ｱｲﾃﾑの解析"), 8,8, 21,4);
				
				int x=rect[9]+10;
				int y=GetBoxHeaderY(rect[6]);
				
				y=GetBoxHeaderY(rect[6]);
				
				// 研究所の見取り図
				int x2=rect[9]+7;
				
				int y2=rect[6]+7;
				int x3=rect[7]-7-x2;
				int mw=68;
				
				int[] fr=DrawFloorView(g,x2,y2,x3,mw,floor_);
				// While the lab task type_ is -1 the worker is drawn in the view with a prompt
				// bubble.
				if(floor_.laboTask_.type_==-1)
				{
					g.SetClip(x2,y2,x3,mw);
					
					int[] been=floor_.GetWorkerOffset(-1);
					int dx=fr[0];
						int dy=fr[1]+been[1];
						apdat_.resHangar_.DrawSeb(g, dx,dy, 30, (loopCounter_/10)%2);
					
					string bc=LT("解析ｱｲﾃﾑを選ぶのじゃ");
					int bw=g.GetFont((bririlin.unity.ui.Font)null).StringWidth(bc)+8;
					apdat_.DrawVariableFukidashi(g, dx,dy-28, x2+(x3-bw)/2, x2+x3-(x3-bw)/2, bc);
					
					g.ClearClip();
				}
				
				y=y2+mw;
				y+=18;
				
				int focus=int.MaxValue;
				int fy=int.MaxValue;
				
				int yoffset=23;
				// Slots are 23 pixels apart and centred on 113: three slots start at 113-23=90,
				// giving 90, 113 and 136.
				int sx=113-((list1_.Length-1)*yoffset)/2;
				int amount=0;
				int t=0;
				for(int i=0;i<list1_.Length;i++)
				{
					g.SetColor(main.AppData.COLOR_LINE);
					
					g.DrawRect2(sx-5,y-5, 24,24);
					
					if(select2_==0 && select_==i)
					{
						g.SetColor(main.AppData.COLOR_SELECT_BG);
						g.FillRect(sx-1,y-1, 16,16);
						
						focus=sx-6;
						fy=y+6;
					}
					surface.GameView.AddTouch(g, 3, sx-1,y-1, 16,16, 0x20000|i, TouchOption.Create().ExtendValues(0xc0000));
					if(list1_[i]!=-1)
					{
						game.Item item=apdat_.items_[list1_[i]];
						apdat_.resCom_.DrawSeb(g, sx, y, 104,1);
						apdat_.resCom_.DrawSeb(g, sx, y, 9,item.GetIcon());
						// Cost and success rate take the whole list1_, so each figure can depend
						// on the other chosen items; t sums the costs and amount counts filled
						// slots.
						int price=item.GetAnalyzeCost(list1_);
						
						t+=price;
						amount++;
					}
					else
					{
						
						apdat_.resCom_.DrawSeb(g, sx, y, 104,0);
					}
					
					sx+=yoffset;
				}
				if(focus!=int.MaxValue)
				{
					apdat_.resCom_.DrawSeb(g, focus, fy, 2);
				}
				
				y=rect[8]-20;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("成功率"), rect[7]-42,y, 4);
				// Detail line for the focused slot, only while the slot row has focus and the slot
				// is filled.
				if(select2_==0 && list1_[select_]!=-1)
				{
					game.Item item2=apdat_.items_[list1_[select_]];
					
					apdat_.resCom_.DrawSeb(g, rect[9]+10,y-1, 104,1);
					apdat_.resCom_.DrawSeb(g, rect[9]+10,y-1, 9,item2.GetIcon());
					
					g.SetColor(0x1e,0x1e,0x1e);
					g.DrawString(item2.GetName(),rect[9]+10+20,y);
					g.SetColor(0x1e,0x1e,0x1e);
					g.DrawString(item2.GetAnalyzeRatio(list1_)+"%", rect[7]-10,y, 4);
				}
				
				y=GetBoxFooterY(rect[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("合計費用"), rect[9]+10,y);
				g.SetColor(0x1e,0x1e,0x1e);
				// The total turns red when it cannot be paid.
				if(!apdat_.CheckMoney(t))
				{
					g.SetColor(0xff,0x1e,0x1e);
				}
				g.DrawString(YEN(t),130,y, 4);
				
				x2=150;
				// Start is grey and registers no touch while no item is chosen.
				if(amount>0)
				{
					g.SetColor(0x1e,0x1e,0x1e);
				}
				else
				{
					g.SetColor(128,128,128);
				}
				int[] rct2=DrawCommand(g,LT("スタート"), x2+(rect[7]-10-x2)/2,y, 2,select2_==1,5,select2_==1);
				
				if(amount>0)
				{
					surface.GameView.AddTouch(g, 2, rct2[0],rct2[1],rct2[2],rct2[3], 0xc0000|1, TouchOption.Create(258));
				}
			}
			else if(type_==TYPE_ANALYZE_ITEM)
			{
				// Item picker: qlist1_ holds pages of item indices and page_ picks one. mode_ 0
				// shows cost, any other mode the success rate, beside the owned count from list1_
				// indexed by item id.
				int[] rect=DrawWindow(g,218,196,LT("解析ｱｲﾃﾑの選択"), 8,24, 21,4, page_, qlist1_.Length);
				
				int x=rect[9]+10;
				int y=GetBoxHeaderY(rect[6]);
				
				g.SetColor(60, 100, 200);
				
				int[] l=qlist1_[page_];
				
				g.SetColor(60, 100, 200);
				g.DrawString(LT("解析ｱｲﾃﾑ"), rect[9]+10,y);
				if(mode_==0)
				{
					g.DrawString(LT("所有"), rect[7]-65,y, 4);
					g.DrawString(LT("費用"), rect[7]-10,y, 4);
				}
				else
				{
					g.DrawString(LT("所有"), rect[7]-65,y, 4);
					g.DrawString(LT("成功率"), rect[7]-10,y, 4);
				}
				
				y=rect[6]+10;
				for(int i=0;i<l.Length;i++)
				{
					int c=(select_==i)?main.AppData.COLOR_SELECT_TEXT:bririlin.unity.ui.Graphics.GetColorOfRGB(0x1e,0x1e,0x1e);
					if(select_==i)
					{
						int ax=x+20;
						g.SetColor(main.AppData.COLOR_SELECT_BG);
						g.FillRect(ax-1,y-1, (rect[7]-10)-ax+2,14);
					}
					// Rows register touch 12 with 0x20000|i even when the row is empty.
					surface.GameView.AddTouch(g, 12, x+20-1,y-1, (rect[7]-10)-(x+20)+2,14, 0x20000|i);
					if(l[i]!=-1)
					{
						game.Item info=apdat_.items_[l[i]];
						
						apdat_.DrawIcon(g, x,y-3, info, false, true);
						g.SetColor(c);
						g.DrawString(info.GetName(),x+20, y,17);
						
						if(mode_==0)
						{
							g.DrawString(info.GetNumText(list1_[info.id_]), rect[7]-65,y, 4);
							g.DrawString(YEN(info.GetAnalyzeCost()), rect[7]-10,y, 4);
						}
						else
						{
							g.SetColor(c);
							g.DrawString(info.GetNumText(list1_[info.id_]), rect[7]-65,y, 4);
							g.DrawString(info.GetAnalyzeRatio()+"%", rect[7]-10,y, 4);
						}
					}
					if(select_==i)
					{
						apdat_.resCom_.seb[2].Draw(g, x-10,y+6, apdat_.resCom_.img, -1);
					}
					y+=20;
				}
				
				// sinfo stays null for an empty row, which hides the panel and the explanation.
				game.Item sinfo=null;
				if(l[select_]!=-1) { sinfo=apdat_.items_[l[select_]]; }
				
				// ｱｲﾃﾑのﾊﾟﾈﾙ
				int y2=rect[8]-22;
				
				g.SetColor(main.AppData.COLOR_RULED_LINE);
				g.DrawLine(rect[9]+2, y2,rect[7]-2, y2, 1);
				
				
				y2+=4;
				if(sinfo!=null)
				{
					data.ItemData info=sinfo.GetData();
					
					data.ItemData info2=null;
					if(info.analyzeItem_!=-1)
					{
						info2=apdat_.itemData_[info.analyzeItem_];
					}
					
					
					int x3=rect[9]+10;
					
					// Panel text: a potency description when analyzePotentType_ is set, else the
					// result item and quantity once analyzed_, otherwise a hidden placeholder.
					if(info.analyzePotentType_!=-1)
					{
						g.SetColor(0x1e,0x1e,0x1e);
						g.DrawString2(sinfo.GetAnalyzePotenceText(),x3,y2);
						}
						else if(info.analyzed_)
						{
						apdat_.resCom_.DrawSeb(g, x3,y2-1, 9, info2.icon_);
						
						x3+=20;
						
						string pt2=info2.name_;
						// The quantity is appended only above one, after a space when the name is
						// non-empty.
						if(info.analyzeItemNum_>1)
						{
							if(java.lang.StringEx.Length(pt2)>0) { pt2+=" "; }
							pt2+=info2.GetNumText(info.analyzeItemNum_);
						}
						g.SetColor(0x1e,0x1e,0x1e);
						g.DrawString(pt2,x3,y2);
					}
					else
					{
						g.SetColor(128,128,128);
						g.DrawString(LT("？？？"),x3,y2);
					}
					if(mode_==0)
					{
						g.SetColor(60, 100, 200);
						g.DrawString(LT("成功率"), rect[7]-42,y2, 4);
						g.SetColor(0x1e,0x1e,0x1e);
						g.DrawString(sinfo.GetAnalyzeRatio()+"%", rect[7]-10,y2, 4);
					}
					else
					{
						g.SetColor(60, 100, 200);
						g.DrawString(LT("所有数"), rect[7]-42,y2, 4);
						g.SetColor(0x1e,0x1e,0x1e);
						g.DrawString(sinfo.GetNumText(list1_[sinfo.id_]), rect[7]-10,y2, 4);
					}
				}
				
				
				// ｱｲﾃﾑの説明
				x=rect[9]+5;
				y2=GetBoxFooterY(rect[8]);
				
				if(sinfo!=null)
				{
					g.SetColor(60, 100, 200);
					
					g.DrawString2(sinfo.GetExplain(), 120,y2, 2);
				}
			}
			else if(type_==TYPE_ANALYZE_FINISH)
			{
				// The result window grows 17 pixels per result beyond four: six results make
				// 183+34=217.
				int hh=183;
				game.room.LaboTask lt=floor_.laboTask_;
				
				hh+=(lt.analyzeResult_.Length-4)*17;
				
				int[] rect=DrawWindow(g,218,hh,LT("ｱｲﾃﾑの解析完了"),8,8,21,4);

				int x=rect[9]+10;
				int y=GetBoxHeaderY(rect[6]);
				
				// 研究所の見取り図
				int ex2=rect[9]+7;
				
				int ey2=rect[6]+7;
				int ex3=rect[7]-7-ex2;
				int mw=52;
				
				int[] ffr=DrawFloorView(g,ex2,ey2,ex3,mw,floor_,(game.DataPack)null);
				g.SetClip(ex2+1,ey2+1, ex3-2,mw-2);
				
				// Result items stand 18 pixels apart, centred in the floor view: three sit at -18,
				// 0 and 18. Each qlist1_ entry animates one: [4]/[5] offset, [6] lift, [2] base
				// frame (-1 none), [3] 0 for the analysed item or 1 for the obtained one, [0]
				// sparkle toggling every 2 of [1], [7] reveal timer.
				int l=18;
				for(int i=0;i<qlist1_.Length;i++)
				{
					int x1=ex2+ex3/2-(qlist1_.Length-1)*l/2 +i*l;
					int y1=ffr[1]-5;
					
					int[] l2=qlist1_[i];
					
					data.ItemData info=apdat_.itemData_[lt.analyzeResult_[i][0]];
					
					int l3=x1+l2[4];
					int l4=y1+l2[5];
					int l5=l2[6];
					
					if(l2[2]!=-1) {
						apdat_.resCom_.DrawSeb(g, l3-7,l4-l5-14, 104, l2[2]);
					}
					
					if(l2[3]==0)
					{
						apdat_.resCom_.DrawSeb(g, l3-7,l4-l5-14, 9,info.icon_);
					}
					if(l2[3]==1 && lt.analyzeResult_[i][3]!=-1) {
						apdat_.resCom_.DrawSeb(g, l3-7,l4-l5-14, 9,apdat_.itemData_[lt.analyzeResult_[i][3]].icon_);
						apdat_.resCom_.DrawSeb(g, l3,l4, 174);
						if(lt.analyzeResult_[i][5]>1) {
							apdat_.DrawNumImage(g, 29, lt.analyzeResult_[i][5], l3+7,l4-l5, 0,68);
						}
					}
					if(l2[0]==1) {
						apdat_.resEffect_.DrawSeb(g, l3,l4-l5-7, 48,1+(l2[1]/2)%2);
					}
				}
				// ary1_ effects are {slot, kind, frame, dx, dy, lift}: kind 0 plays sprite 154 and
				// kind 1 effect 38, each only while its frame is in range.
				for(int i=0;i<((java.util.Vector<object>)ary1_).Size();i++)
				{
					int[] stat=(int[])((java.util.Vector<object>)ary1_).ElementAt(i);
					
					int x1=ex2+ex3/2-(qlist1_.Length-1)*l/2 +stat[0]*l +stat[3];
					int y1=ffr[1]-5 +stat[4];
					
					int t=stat[5];
					if(stat[1]==0 && stat[2]<apdat_.resCom_.seb[154].GetMaxFrame()) {
						apdat_.resCom_.DrawSeb(g, x1,y1-t, 154,stat[2]);
					}
					if(stat[1]==1 && stat[2]<apdat_.resEffect_.seb[38].GetMaxFrame()) {
						apdat_.resEffect_.DrawSeb(g, x1,y1-t, 38,stat[2]);
					}
				}
				
				int rx3=ffr[0]+58;
				int ry3=ffr[1];
				
				apdat_.resHangar_.DrawSeb(g, rx3,ry3, 30, (loopCounter_/10)%2);
				
				
				g.ClearClip();
				
				int x2=ex2+1;
				int hx2=ex2+ex3-1;
				int ay2=ey2+mw+8;
				// One 17-pixel row per analyzeResult_ entry {item, name variant, success, obtained
				// item or -1, frame, count}; the outcome shows once l2[7] is positive.
				for(int i=0;i<lt.analyzeResult_.Length;i++)
				{
					int[] res=lt.analyzeResult_[i];
					int[] l2=qlist1_[i];
					
					data.ItemData info=apdat_.itemData_[res[0]];
					
					int ry=ay2+i*17;
					g.SetColor(main.AppData.COLOR_LINE);
					g.DrawRect2(x2-2,ry-3, hx2-x2+4, 18);
					
					apdat_.resCom_.DrawSeb(g, x2,ry-1, 104, 1);
					apdat_.resCom_.DrawSeb(g, x2,ry-1, 9,info.icon_);
					
					g.SetColor(0x1e,0x1e,0x1e);
					g.DrawString(info.GetName(res[1]), x2+20,ry);
					
					if(l2[7]>0)
					{
					int hfx=x2+110;
						g.SetClip(0,ry-2, 240,16);
					
					// The outcome slides inside a 16-pixel clip: -18+l2[7]*2 gives -16 when l2[7]
					// is 1 and reaches 0 at 9, where ClampMax bounds it.
					int ofss=main.AppData.ClampMax(-18+l2[7]*2,0);
					ry+=ofss;
					if(res[2]==1)
					{
						g.SetColor(0x00,0x00,0xff);
						if(lt.analyzeResult_[i][3]==-1)
						{
							g.DrawString(LT("成功!!"), hfx,ry);
						}
						else
						{
							apdat_.resCom_.DrawSeb(g, hfx,ry-1, 9, apdat_.itemData_[lt.analyzeResult_[i][3]].icon_);
							apdat_.resCom_.DrawSeb(g, hfx+14,ry, 174,lt.analyzeResult_[i][4]);
							g.DrawString(LT("<0> get!!",apdat_.itemData_[info.analyzeItem_].GetNumText(lt.analyzeResult_[i][5])), hfx+14+12+1,ry);
						}
					}
					else
					{
						g.SetColor(0xff,0x00,0x00);
						g.DrawString(LT("失敗…"), hfx,ry);
					}
					g.ClearClip();
				}
				}
				
				// switch1_ shows the completion message and sprite 42 at the window corner;
				// Frame() advances that sprite on every draw.
				if(switch1_)
				{
				y=GetBoxFooterY(rect[8]);
				g.SetColor(60, 100, 200);
				g.DrawString(LT("ｱｲﾃﾑの解析が完了しました"), 120,y, 2);
				
				apdat_.resCom_.seb[42].Frame();
				apdat_.resCom_.DrawSeb(g, rect[1]-5,rect[2]-5, 42);
				}
				
				surface.GameView.AddTouch(2);
			}
			else if(type_==TYPE_TEAM_INFO)
			{
				// Team information over three pages, page_ 0 to 2.
				int[] rect=DrawWindow(g,218,196,LT("チームの情報"), 8,24, 21,4, page_, 3);
				
				int x=rect[9]+10;
				int y=GetBoxHeaderY(rect[6]);
				
				y=GetBoxHeaderY(rect[6]);
				
				x=rect[9]+10;
				
				if(page_==0)
				{
					// An empty team name in strs[0] shows a grey placeholder.
					if(apdat_.save_.strs[0].Length()==0)
					{
						string cs=LT("(チーム名未登録)");
						g.SetColor(128,128,128);
						g.DrawText(cs, rect[9]-5,y, 95, 2);
					}
					else
					{
						g.SetColor(0x1e,0x1e,0x1e);
						g.DrawText(apdat_.GetTeamName(null), rect[9]-5,y, 95, 2);
					}
					
					x=rect[7]-5;
					g.PushMatrix(Matrix.Scale(0.5f,0.5f, 0,0));
					// Decorations go right to left, 14 apart at half scale; unearned ones
					// (acquireRank_ 0) are drawn in render mode (1,0,200).
					for(int i=apdat_.decorationData_.Length-1;i>=0;i--)
					{
						data.DecorationData di=apdat_.decorationData_[i];
						if(di.acquireRank_==0) {
							g.SetRenderMode(1,0,200);
						}
						
						apdat_.DrawDecoration(g, x,(rect[0]+17), di, di.acquireRank_, true, loopCounter_);
						if(di.acquireRank_==0)
						{
							g.SetRenderMode();
						}
						
						x-=14;
					}
					g.PopMatrix();
					
					int ex=120;
					
					int w2=rect[9]+6;
					int y2=rect[6]+6;
					int h2=rect[7]-6-w2;
					int h3=44;
					
					int y3=y2+h3-1;
					DrawHanger(g, w2,y2,h2,h3,y3,1f, true);
					
					int hw=26;
					
					data.Character pt;
					// Lineup: pupils, then the leader, then members of type_ 1 or 2, spaced 26
					// apart around the centre; with 5 people 5/2=2, so the first stands 52 left of
					// centre.
					System.Collections.Generic.List<data.Character> sht=new System.Collections.Generic.List<data.Character>();
					for(int i=0;i<((java.util.Vector<object>)apdat_.pupilList_).Size();i++)
					{
						sht.Add((data.Character)((java.util.Vector<object>)apdat_.pupilList_).ElementAt(i));
					}
					sht.Add(apdat_.GetLeader());

					for(int i=0;i<((java.util.Vector<object>)apdat_.members_).Size();i++)
					{
						pt=(data.Character)((java.util.Vector<object>)apdat_.members_).ElementAt(i);
						if(pt.type_!=1 && pt.type_!=2)
						{
							continue;
						}
						
						sht.Add(pt);
					}
					for(int i=0;i<sht.Count;i++)
					{
						pt=sht[i];
						apdat_.DrawHuman(g, w2+h2/2-sht.Count/2*hw+i*hw,y3, 2, apdat_.GetBodyFrame(2,loopCounter_), pt,0, 0, -1);
					}
					
					y=y2+h3+13;
					
					int th=18;
					
					// One rank marker per teamRatingData_ entry except the last, 27 apart and
					// centred; the first save_.ints[84] of them shine.
					int c=apdat_.teamRatingData_.Length-1;
					int tw=27;
					int rw=apdat_.resGame_.seb[6].GetBoundingRect(0)[2];
					
					x=w2+h2/2-(c-1)*tw/2;
					x-=rw/2;
					
					int ry=y-8;
					for(int i=0;i<c;i++)
					{
						apdat_.resGame_.DrawSeb(g, x,ry, 6,0);
						if(i<(int)apdat_.save_.ints[84]) {
							apdat_.DrawSebShine(g, x,ry, apdat_.resGame_.seb[6],1, frame_-7, 1.0f);
						}
						x+=tw;
					}
					
					y+=th;
					
					// Two columns by three rows of statistics; i is the column and j the row.
					for(int i=0;i<2;i++) {
					for(int j=0;j<3;j++)
					{
						int[] s=apdat_.GetEvenlyDivisionArea(rect[9]+10,rect[7]-10, 10, i, 2);
						ry=y+j*th;
						if(j==0)
						{
							if(i==0)
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("ﾁｰﾑﾗﾝｸ"), s[0],ry);
								
								apdat_.DrawNumImage(g, 83, (int)apdat_.save_.ints[24], s[1],y, 0,4);
							}
							else
							{
								int w3=s[1]-50-s[0];
								
								apdat_.DrawRankGauge(g, s[0],y, w3, (int)apdat_.save_.ints[40]);
								int f=apdat_.GetNextRankPoint();
								g.SetColor(0x1e,0x1e,0x1e);
								// When the next-rank value is not positive only the current points
								// are shown.
								if(f>0)
								{
									g.DrawString(""+apdat_.save_.ints[40]+"/"+apdat_.GetNextRankPoint(), s[1],y, 4);
								}
								else
								{
									g.DrawString((int)apdat_.save_.ints[40], s[1],y, 4);
								}
							}
						}
						if(j==1)
						{
							if(i==0)
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("達成依頼"), s[0],ry);
								
								int fs=0;
								for(int l=0;l<apdat_.questData_.Length;l++)
								{
									if(apdat_.questData_[l]!=null && apdat_.questData_[l].state_==3) { fs++; }
								}
								
								g.SetColor(0x1e,0x1e,0x1e);
								g.DrawString(LT("?受け",fs), s[1],ry, 4);
							}
							else
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("機体"), s[0],ry);
								
								int fs=0;
								
								for(int l=0;l<apdat_.airplaneData_.Length;l++)
								{
									if(apdat_.airplaneData_[l]!=null && apdat_.airplaneData_[l].isAcquire_) { fs++; }
								}
								
								g.SetColor(0x1e,0x1e,0x1e);
								g.DrawString(LT("習得",fs), s[1],ry, 4);
							}
						}
						if(j==2)
						{
							if(i==0)
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("攻略ｴﾘｱ"), s[0],ry);
								
								int fs=0;
								for(int l=0;l<apdat_.stageData_.Length;l++)
								{
									if(apdat_.stageData_[l]!=null && apdat_.stageData_[l].state_==2) { fs++; }
								}
								
								g.SetColor(0x1e,0x1e,0x1e);
								g.DrawString(LT("?いきった",fs), s[1],ry, 4);
							}
							else
							{
								g.SetColor(60, 100, 200);
								g.DrawString(LT("ﾊﾟｰﾂ"), s[0],ry);
								
								int fs=0;
								
								for(int l=0;l<apdat_.partsData_.Length;l++)
								{
									if(apdat_.partsData_[l]!=null && apdat_.partsData_[l].haveCount_>0) { fs++; }
								}
								
								g.SetColor(0x1e,0x1e,0x1e);
								g.DrawString(LT("?か知ったり",fs), s[1],ry, 4);
							}
						}
					}}
					
					y=GetBoxFooterY(rect[8]);
					
					int acq=apdat_.GetAcquireDecorations();
					// save_.ints[128]==1 swaps the decoration summary for a pointer to page 3;
					// page 2 clears the flag once drawn.
					if((int)apdat_.save_.ints[128]==1)
					{
						g.SetColor(200,100,60);
						g.DrawString(LT("勲章は3ページ目で見られます"),120,y, 2);
					}
					else
					{
						g.SetColor(60, 100, 200);
						if(acq==0)
						{
							g.DrawString(LT("獲得した勲章はありません"), 120,y, 2);
						}
						else
						{
							g.DrawString(LT("◆?のえいよう",acq), 120,y, 2);
						}
					}
				}
				else if(page_==1)
				{
					g.SetColor(0x1e,0x1e,0x1e);
					g.DrawString(LT("テクノロジーの進行状況"), 120,y,2);
					
					int hy=30;
					
					y=rect[6]+13;
					// Technologies in two columns, 30 pixels per pair.
					for(int i=0;i<apdat_.technologyData_.Length;i++)
					{
						data.TechnologyData td=apdat_.technologyData_[i];
						
						int[] ang=apdat_.GetEvenlyDivisionArea(rect[9]+8, rect[7]-8, 4, i%2, 2);
						
						int y3=y+(i/2)*hy;
						
						apdat_.DrawIcon(g, ang[0],y3-3, td);
						
						g.PushFont(10);
						g.SetColor(60, 100, 200);
						g.DrawString(td.name_, ang[0]+28,y3+2);
						g.PopFont();
						// The level figure is shown only from level 1.
						if(td.level_>0)
						{
							apdat_.resCom_.DrawSebAnchor(g, ang[1]-15,y3+4, 10 ,0,4);
							apdat_.DrawNumImage(g, 88, td.level_, ang[1], y3, 0, 4);
						}
						
						int idx2=y3+16-0;
						apdat_.DrawTechnologyBar(g, ang[0],idx2, td.level_);
					}
					
					y=GetBoxFooterY(rect[8]);
					g.SetColor(60, 100, 200);
					g.DrawString(LT("研究所で進化出来ます"), 120,y,2);
				}
				else if(page_==2)
				{
					// Header for the selected decoration: selects_[1] is the row and selects_[0]
					// the column in qlist1_; one marker per rank, lit when acquired.
					if(qlist1_[selects_[1]][selects_[0]]!=-1)
					{
						data.DecorationData di=apdat_.decorationData_[qlist1_[selects_[1]][selects_[0]]];
						g.SetColor(60, 100, 200);
						g.DrawString(di.GetName(di.acquireRank_),rect[9]+10,y);
						int l2=di.GetRankMax();
						for(int i=0;i<l2;i++)
						{
							x=rect[7]-10-(l2-1-i)*14;
							apdat_.resCom_.DrawSebAnchor(g, x,y-1, 184,(di.CheckAcquire(i+1))?1:0,4);
						}
					}
					
					bool acq=apdat_.GetAcquireDecorations()>0;
					
					int w2=216;
					int fh=rect[11]+17;
					int x2=rect[9]+(rect[10]-w2)/2;
					int fy=rect[6];
					// The case is drawn twice, with false before the medals and true after them,
					// bracketing them.
					apdat_.DrawDecoCase(g,x2,fy,fh,false);
					
					int w3=34;
					int h3=40;
					
					int mx=w3+12;
					int acx=int.MaxValue;
					int acy=int.MaxValue;
					y=rect[6]+18+9;
					for(int i=0;i<qlist1_.Length;i++)
					{
					for(int j=0;j<qlist1_[i].Length;j++)
					{
						data.DecorationData di=null;
						if(qlist1_[i][j]!=-1) {
							di=apdat_.decorationData_[qlist1_[i][j]];
						}
						// Medals are 34 wide and 46 apart, centred on 120 per row, with rows 52
						// apart.
						int wx=120-w3/2-(qlist1_[i].Length-1)*mx/2 +j*mx;
						int y1=y+i*(h3+12);
						
						int ty=y1+h3/2+5;
						
						if(selects_[0]==j && selects_[1]==i) {
							acx=wx;
							acy=y1;
						}
						
						surface.GameView.AddTouch(g, 3, wx-1,y1-1, w3+2,h3+2,0xf0000|BitUtil.Join((sbyte)j, (sbyte)i), TouchOption.Create().Margin(5,5,5,5));
						
						if(di!=null)
						{
							int qc=di.acquireRank_;
							if(qc==0)
							{
								g.SetRenderMode(1,0,200);
							}
							
							// Each medal's animation counter is offset by its position so they do
							// not move in step.
							apdat_.DrawDecoration(g, wx+w3/2,ty, di, qc, true, loopCounter_-(i*2+j*5));
							
							if(qc==0)
							{
								g.SetRenderMode();
							}
							
							
							// Once any decoration is earned, medals passing Check(2) and below max
							// rank show progress: tn[1]-tn[0] (tn[1] alone for id 7), divided by
							// 1000 with a ':' suffix from 1000 up, e.g. 25000 shows 25.
							if(acq && di.Check(2) && !di.CheckRankMax())
							{
								y1+=5;
								g.SetRenderMode(1,128,128);
								apdat_.resDeco_.DrawSeb(g, wx+w3/2,y1, 5,0);
								g.SetRenderMode();
								
								long[] tn=di.GetAcquireValue();
								
								long zz=tn[1]-tn[0];
								if(di.id_==7)
								{
									zz=tn[1];
								}
								string tx="";
								if(zz>=1000)
								{
									tx=":";
									zz/=1000;
								}
								apdat_.DrawNumImage(g, 95,"",zz,tx,wx+w3/2,y1-3, 0f,2);
							}
						}
					}
					}
					apdat_.DrawDecoCase(g,x2,fy,fh,true);
					
					// The cursor is drawn only while this form is on top.
					if(apdat_.IsTopForm(this) && acx!=int.MaxValue)
					{
						apdat_.resDeco_.DrawSeb(g, acx+w3/2,acy+h3/2, 4);
						apdat_.resCom_.DrawSeb(g, acx+w3+2,acy+22, 1);
					}
					
					y=GetBoxFooterY(rect[8])-1;
					
					if(!acq)
					{
						g.SetColor(255,255,255);
						g.DrawString(LT("条件を満たすと勲章が貰えます"), 120,y, 2);
					}
					else
					{
						if(qlist1_[selects_[1]][selects_[0]]!=-1)
						{
							data.DecorationData di=apdat_.decorationData_[qlist1_[selects_[1]][selects_[0]]];
							
							if(!di.CheckRankMax())
							{
								g.SetColor(200,255,255);
								g.DrawString(LT("受賞条件"), rect[9],y);
								int lx=rect[9]+48;
								g.SetColor(255,255,255);
								g.DrawString2(di.GetAcquireTermsText(),lx+(rect[1]-lx)/2,y, 2);
							}
							else
							{
								g.SetColor(0xff,0xff,0x00);
								g.DrawString(LT("全て獲得しました!!"), 120,y, 2);
							}
						}
					}
					
					// Clears the page-3 hint flag once this page has been drawn.
					if((int)apdat_.save_.ints[128]==1)
					{
						apdat_.save_.ints[128]=(bririlin.unity.util.SecureInt)0;
					}
				}
			}
			else
			{
				// Every remaining type_ goes to _draw4a.
				_draw4a(g);
			}
		}
	}
}
