/*
 * Holds a battle card, which has a type and a value, and draws it with a flip, face-up and removal
 * animation from the shared resField_ sprite sets. Draw picks the state from open_ and
 * removeFrame_. From open_ 0 to HEIGHT it draws sprite set 46 narrowing, from HEIGHT to 100 it
 * draws the face widening, and at 100 it draws the face itself. Any removeFrame_ other than -1
 * plays a shrinking fade followed by effect 40. The static DrawCard uses apdat_, which only a
 * constructor sets, so at least one Card must be created before calling it. Serialize keeps only
 * type and value.
 */
using java.io;
using form;

using kairo;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;

using main;
using game.field;

namespace game
{
	public class Card
	{
		/// <summary>
		/// Shared by all cards and set lazily by the first constructor call.
		/// </summary>
		private static AppData apdat_;
	
		public const int WIDTH=33;
		public const int HEIGHT=50;
		
		public const int TYPE_ATTACK=0;
		public const int TYPE_SKILL=1;
		public const int TYPE_HEAL=2;
		public const int TYPE_TROUBLE=3;
		public const int TYPE_END=4;
		/// <summary>
		/// Card types by what playing them does: attack with arms, call a skill, use an item
		/// effect, or throw the card away.
		/// </summary>
		public const int TYPE_ACTION=TYPE_ATTACK;
		public const int TYPE_CALL=TYPE_SKILL;
		public const int TYPE_ITEM=TYPE_HEAL;
		public const int TYPE_THROW=TYPE_TROUBLE;

		public int type_;
		
		public const int VALUEMAX=5;
		
		public int value_;
		
		public int x_;
		public int y_;
		
		public int paintX_;
		public int paintY_;

		public int open_;
		public int removeFrame_;
		
		public bool visible_;
		
		public int comboLevel_;
		
		public Card()
		{				
			if(apdat_==null) apdat_=AppData.GetInstance();

			// An open_ of 100 means fully face-up, and a removeFrame_ of -1 means the card is not
			// being removed.
			open_=100;
			removeFrame_=-1;
			visible_=true;
			comboLevel_=0;
		}
		
		public Card(int type, int value): this ()
		{
			type_=type;
			value_=value;
		}
		
		public void Draw(Graphics g, int ofsX, int ofsY)
		{
			Draw(g, ofsX, ofsY, null);
		}
		
		public void Draw(Graphics g, int ofsX, int ofsY, FieldUnit unit)
		{
			int px=x_+ofsX;
			int py=y_+ofsY;
			
			// The paint position is stored before the visibility check, so it updates even for
			// hidden cards.
			paintX_=px;
			paintY_=py;
		
			// The value digit sits 17,4 from the card corner, the same offset that DrawCard uses.
			int x=px+17;
			int y=py+4;
			
			if(!visible_){
				return;
			}
			
			int cw=16;
			
			Matrix mat=null;
			
			// In the first half of the flip, as open_ grows toward 50 the set 46 image is eased
			// from full width toward 1%, pivoting at x 16; at open_ 0 it is drawn unscaled.
			if(open_<=HEIGHT){
				if(open_!=0){
					int scale=Graph.Easing(100, 1, HEIGHT, open_, 0);
				
					mat=new Matrix();
					mat.PostScale(scale/100f, 1f, (float)cw, 0);
				
					g.PushMatrix(mat);
				}
				apdat_.resField_.DrawSeb(g, (float)px, (float)py, 46, type_);
				
				if(mat!=null) g.PopMatrix();
				return;
			}

			// In the second half the face widens from 1% at open_ 50 to full width near 100, and
			// the digit scales around its own pivot at 7.
			if(open_<100){
				int scale=Graph.Easing(1, 100, HEIGHT, open_-HEIGHT, 0);
			
				mat=new Matrix();
				mat.SetScale(scale/100f, 1, cw, 0);
			
				g.PushMatrix(mat);
				
				apdat_.resField_.DrawSeb(g, (float)px, (float)py, 45, type_);
				g.PopMatrix();

				mat.SetScale(scale/100f, 1, 7, 0);
				g.PushMatrix(mat);

				apdat_.resField_.DrawSeb(g, (float)x, (float)y, 47, value_-1);

				g.PopMatrix();
				return;
			}
			
			if(removeFrame_==-1){
				//描画
				apdat_.resField_.DrawSeb(g, (float)px, (float)py, 45, type_);
				apdat_.resField_.DrawSeb(g, (float)x, (float)y, 47, value_-1);
				
				if(type_==TYPE_SKILL && unit!=null && unit.fighter_.pilot_!=null){
					int auraLevel=unit.fighter_.pilot_.auraLevel_;
					
					if(auraLevel!=-1){
						// The frame alternates every two loop ticks, so auraLevel 1 blinks between
						// frames 2 and 3.
						int frame=auraLevel*2+FormManager.GetInstance().loopCounter_/2%2;
						
						apdat_.resField_.DrawSeb(g, 
							px+cw+6, py+HEIGHT-5, 
							55, frame);
					}
				}
				return;
			}
			else{
				//消える時んの描画
				
				int h=Graph.Easing(HEIGHT, 0, 6, removeFrame_, -50);
				// Over 6 frames of removeFrame_, the height eases from HEIGHT to 0 and the alpha
				// from 255 to 0, so the clip trims the card from the bottom while it fades.
				int a=Graph.Easing(255, 0, 6, removeFrame_, -50);
				
				if(0 < h){
					g.SetClip(px, py, 240, h);
						g.SetRenderMode(0, a, 0);

						apdat_.resField_.DrawSeb(g, (float)px, (float)py, 45, type_);
						apdat_.resField_.DrawSeb(g, (float)x, (float)y, 47, value_-1);
					
						g.SetRenderMode();
					g.ClearClip();
				}
				
				int frame=removeFrame_;
				
				// The effect follows the shrinking bottom edge and stops once removeFrame_ passes
				// its frame count.
				if(frame<apdat_.resEffect_.seb[40].GetMaxFrame())
					apdat_.resEffect_.DrawSeb(g, px+17, py+h-5, 40, frame);
			}
		}
		
		public static void DrawCard(Graphics g, int x, int y, int type, int number)
		{
			apdat_.resField_.DrawSeb(g, (float)x, (float)y, 45, type);
			apdat_.resField_.DrawSeb(g, (float)(x+17), (float)(y+4), 47, number-1);
		}

		/// <summary>
		/// Position, visibility and animation state are not saved, so only type_ and value_ survive
		/// a reload.
		/// </summary>
		public void Serialize(OutputStream os)
		{	
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, value_);
		}
		
		public void Deserialize(InputStream stream)
		{
			type_=StreamUtil.ReadInt(stream);
			value_=StreamUtil.ReadInt(stream);
		}
	}
}
