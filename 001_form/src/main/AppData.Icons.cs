/*
 * Draws icons and widgets for the UI: aircraft fitted to a box with level and quality badges,
 * part-category and skill icons, carts with mounted parts, and a segmented bullet meter. It also
 * formats weights, derives stamina values from the rank stored in save_, and keeps the crew,
 * sortie and airplane lists consistent when characters are hired or laid off and planes are added
 * or removed. The last part manages effectObjects_: every AddEffectObject overload funnels into
 * one builder, and the Update and Clear methods remove entries while walking backwards so that
 * removal never skips an element.
 */
using System;
using System.Collections.Generic;

using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using java.util;
using data;
using form;
using game;
using game.room;

namespace main
{	
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Fits the plane's render rect into a width by height box. mag is a percent scale that
		/// starts at 100. If a local matrix is active, the box is mapped to device space, the
		/// matrix scale is folded into mag, and the whole matrix stack is popped so that drawing
		/// happens untransformed. The stack is pushed back at the end.
		/// </summary>
		public void DrawIcon(Graphics g, int x, int y, Airplane plane, bool flight = true, bool level = true, bool quality = true, int width = 16, int height = 16)
		{
			int mag = 100;
			int[] rect = null;

			int idx = flight ? 1 : 0;
			rect = Fighter.GetRenderRect(plane.GetShapePattern(idx), 2, 1.0f, 0.0f, false);

			List<Matrix> matrices = null;
			if (g.CheckLocalMatrix())
			{
				Matrix matrix = g.GetLocalMatrix(null);
				float[] pts = new float[]{0, 0, width, height};
				matrix.MapPoints(pts);
				// The scale is folded in from the mapped width. For example, a box 16 wide that
				// maps to 32 gives mag = 32*100/16 = 200.
				mag = (int)(pts[2] - pts[0]) * mag / width;
				width   = (int)(pts[2] - pts[0]);
				height	= (int)(pts[3] - pts[1]);
				x += (int)pts[0];
				y += (int)pts[1];

				matrices = new List<Matrix>();

				while (g.CheckLocalMatrix())
				{
					// Inserting at the front reverses the pop order, so re-pushing from index 0 at
					// the end rebuilds the stack bottom first.
					matrices.Insert(0, g.GetMatrix(null));
					g.PopMatrix();
				}
			}

			// Shrinks mag so the scaled rect width fits. For example, rect[2]=40 with width 16
			// gives 40 > 16, so mag = 16*100/40 = 40. The height check below uses this already
			// reduced mag.
			if (rect[2] * mag / 100 > width)
			{
				mag = JMath.Abs(width * 100 / rect[2]);
			}
			if (rect[3] * mag / 100 > height)
			{
				mag = JMath.Abs(height * 100 / rect[3]);
			}

			// Centres the rect horizontally. For example, width 16, rect[0]=-20, rect[2]=40 and
			// mag 40 give (−20+20)*40/100 = 0, so ofsX = 8.
			int ofsX = (width / 2) - (rect[0] + rect[2] / 2) * mag / 100;

			if (plane.GetData().isPropeller_)
			{
				ofsX -= 1;
			}

			// The vertical origin starts at the box centre. It moves down if the scaled top pokes
			// above the box and up if the scaled bottom falls below it.
			int ofsY = (height / 2);
			if (rect[1] * mag / 100 < -(height / 2))
			{
				ofsY += (-(height / 2) - rect[1] * mag / 100);
			}
			if ((rect[1] + rect[3]) * mag / 100 > (height / 2))
			{
				ofsY += ((height / 2) - (rect[1] + rect[3]) * mag / 100);
			}

			g.PushClip(x, y, width, height);

			DrawAirplane(g, x + ofsX, y + ofsY, 0, 2, plane, idx, null, 3, mag, false);

			g.PopClip();

			if (plane != null && level)
			{
				// The level badge and its number are drawn at 67% scale, anchored at the
				// bottom-left of the box.
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				resCom_.DrawSebAnchor(g, x - 1, y + height, RESCOM_ICON_LEVEL, 0, 64);
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, plane.level_, x - 1 + 7, y + height - (7-1), 0, 0);
				g.PopMatrix();
			}

			if (plane != null && plane.quality_ > 0 && quality)
			{
				// Quality pips are drawn at half scale, one per quality_ point, stepping 3.5 units
				// to the right each.
				g.PushMatrix(Matrix.Scale(0.5f , 0.5f, 0, 0));
				for (int n = 0; n < plane.quality_; ++n)
				{
					resCom_.DrawSeb(g, x-2+n*3.5f, y + 16-10, 73, 0);
				}
				g.PopMatrix();
			}

			if (matrices != null)
			{
				for (int n = 0; n < matrices.Count; ++n)
				{
					g.PushMatrix(matrices[n]);
				}
			}
		}

		public void DrawIcon(Graphics g, int x, int y, PartsCategoryData category, Airplane airplane = null)
		{
			// The background is always drawn, using variant 0 when category is null. The
			// foreground is added only for a category whose icon_ is not -1.
			this.resCom_.DrawSeb(g, x, y, 72, category == null ? 0: category.GetIconBg());

			if (category == null || category.icon_ == -1) return;

			if (category != null)
			{
				int fi = category.icon_;
				this.resCom_.DrawSeb(g, x, y, 71, fi);
			}
		}

		public void DrawIcon(Graphics g, int x, int y, SkillData skill, int level = 0, bool usable = true)
		{
			// Unusable IsSing skills are drawn under a pushed render mode, and that mode is popped
			// right after the icon. The level badge and overlays are not affected by it.
			if (!usable && skill != null && skill.IsSing())
			{
				g.PushRenderMode(0, 0x80, 0x00);
			}

			if (skill == null)
			{
				this.resCom_.DrawSeb(g, x, y, 104, 0);
			}else
			{
				this.resCom_.DrawSeb(g, x, y, 70, skill.icon_);
			}

			if (!usable && skill != null && skill.IsSing())
			{
				g.PopRenderMode();
			}

			if (level > 0)
			{
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
				resCom_.DrawSeb(g, x - (1), y + 14 - (8 - 2), RESCOM_ICON_LEVEL, 0);
				DrawNumImage(g, RESCOM_NUM_ICON_LEVEL, level, x - (1) + 7, y + 14 - (8 - 2), 0, 0);
				g.PopMatrix();
			}

			if (!usable && skill != null)
			{
				if (skill.IsSing())
				{
					this.resCom_.DrawSeb(g, x + 2, y + 2, 123, 0);
				}else
				{
					// Unusable skills that are not IsSing get three nested pulsing rectangles.
					// loopCounter_ % 18 makes the pulse repeat every 18 frames.
					int fc = FormManager.GetInstance().loopCounter_;
					int f = Util.Easing2(0, 200, 15, fc % 18, 0);

					g.SetColor(128, 240, 255);
					g.PushRenderMode(1, f, 255-f);
					g.DrawRect2(x	, y		, 14	, 14);
					g.PopRenderMode();

					// Each inner rectangle uses 75% of the outer value. For example, f=200 gives
					// 200, then 150, then 112.
					f = f * 75 / 100;
					g.PushRenderMode(1, f, 255-f);
					g.DrawRect2(x+1	, y+1	, 12	, 12);
					g.PopRenderMode();

					f = f * 75 / 100;
					g.PushRenderMode(1, f, 255-f);
					g.DrawRect2(x+2	, y+2	, 10	, 10);
					g.PopRenderMode();
				}
			}
		}

		public void DrawSilhouette(Graphics g, Fighter fighter, int color , int dx , int dy)
		{
		}
		public void DrawSilhouette(Graphics g, Character chara, int sebId, int frame, int color , int dx , int dy)
		{
			Seb seb = this.resBody_.seb [ sebId ];

			g.PushBlendMode(1, color);
			// finally makes sure the blend mode is popped even if DrawHuman throws, so later
			// drawing is not tinted.
			try
			{
				DrawHuman(g, dx, dy, sebId, frame, chara.id_, 0, 0, -1);
			}finally
			{
				g.PopBlendMode();
			}
		}

		/// <summary>
		/// Layering order is the optional shadow, then base frame 0, then the parts, then frame 2
		/// drawn over them.
		/// </summary>
		public void DrawCart(Graphics g, int x, int y, Parts parts, bool shadow)
		{
			if (shadow)
			{
				resGame_.DrawSeb(g, x, y, 17, 1);
			}

			resGame_.DrawSeb(g, x, y, 17, 0);
			if (parts == null) return;

			PartsData pds = parts.GetData();

			// 絶対位置(Animeの画像)
			int[][] frms = resGame_.seb[17].GetSprites(0);

			// With Check(4), the part is drawn twice, at the positions stored in the first two
			// sprites. Otherwise it is drawn once at their midpoint. For example, x values of 10
			// and 30 give 10+10−2 = 18.
			int num = parts.Check(4) ? 2 : 1;

			for (int n = 0; n < num; ++n)
			{
				int x0 = frms[n][6]+2;
				int y0 = frms[n][7];

				if (!parts.Check(4))
				{
					x0 = frms[0][6] + (frms[1][6] - frms[0][6]) / 2 - 2;
					y0 = frms[0][7] + (frms[1][7] - frms[0][7]) / 2;
				}

				x0 += x;
				y0 += y;

				DrawParts(g, x0 + pds.cartOffset_[0], y0 + 4 + pds.cartOffset_[1], parts, 66);
			}

			resGame_.DrawSeb(g, x, y, 17, 2);
		}

		public void DrawParts(Graphics g, int x, int y, Parts parts, int anchor)
		{
			if (parts == null) return;

			PartsData pds = parts.GetData();

			DrawParts(g, x, y, pds, anchor);
		}

		public void DrawParts(Graphics g, int x, int y, PartsData parts, int anchor)
		{
			if (parts == null) return;
			BulletData bd = parts.GetBullet();

			// 座標調整
			int[] ap = Graphics.GetAnchorPosition(x, y ,parts.rect_[2], parts.rect_[3], anchor);
			// GetAnchorPosition places the rect's size by anchor. Subtracting the rect origin then
			// puts the rect's top-left corner on that point.
			x = ap[0] - parts.rect_[0];
			y = ap[1] - parts.rect_[1];

			if(bd != null && parts.showBulletAlways_)
			{
				// 固定弾
				for(int n = 0; n < parts.bulletPoints_.Length; ++n)
				{
					int rx = x;
					int ry = y;
					// Inside this loop showBulletAlways_ is already true, so bullets are offset by
					// bulletPoints_ only when the part has an image. Otherwise they are drawn at
					// the part origin.
					if(!parts.showBulletAlways_ || parts.image_ != -1 )
					{
						rx += parts.bulletPoints_[n][0];
						ry += parts.bulletPoints_[n][1];
					}

					int frame = bd.frame_;
					// A frame of -1 in bullet data is drawn as frame 0.
					if (frame == -1) frame = 0;
					resBullet_.DrawSeb(g, rx, ry, bd.sebNo_, frame);
				}
			}

			// The part image is drawn after the bullets, so it covers them.
			if (parts.image_ != -1 )
			{
				// パーツ
				resParts_.DrawSeb(g, x, y, parts.image_);
			}
		}

		public void DrawBulletMeter(Graphics g, int x, int y, int num, int max, int anchor)
		{
			g.BeginLocalCoordination(ref x, ref y);

			int ofsU = max;
			int stepU = 5;

			// The width is one pixel plus five per slot. For example, max 4 gives w = 21.
			int w = 1 + 1 + ofsU * stepU - 1;
			int h = stepU;

			int[] ap = Graphics.GetAnchorPosition(x, y, w, h, anchor);
			x = ap[0];
			y = ap[1];

			// Frame 0 and frame 2 are the end caps, and frame 1 is repeated across the w − 2
			// pixels between them.
			resCom_.DrawSeb(g, x, y, 80, 0);
			resCom_.DrawSeb(g, x + w - 1, y, 80, 2);

			DrawSebRepeat(g, resCom_, x + 1, y, 80, 1, w - 2);

			x += 1;

			for(int n = 0; n < ofsU; ++n)
			{
				int color_type = 2;
				// Slots below num use type 1 and the rest use type 0. 3 + type*2 then picks a
				// sprite pair, for example type 1 gives frames 5 and 6.
				if ( n < num	)	color_type = 1;
				else if( n < max	)	color_type = 0;

				color_type = 3 + color_type * 2;

				// The first slot draws only the pair's second sprite and advances 4. Later slots
				// draw both sprites and advance 5.
				if(n == 0)
				{
					resCom_.DrawSeb(g, x, y, 80, color_type + 1);
					x += (stepU - 1);
				}else
				{
					resCom_.DrawSeb(g, x, y, 80, color_type + 0);
					resCom_.DrawSeb(g, x + 1, y, 80, color_type + 1);

					x += (stepU);
				}
			}

			// Pairs with BeginLocalCoordination above and must always follow it.
			g.EndLocalCoordination();
		}

		/// <summary>
		/// weight is in tenths. The sign is added separately because integer division would drop it
		/// for small values: −5 gives "0.5" from abs, then "-0.5", and −15 gives "-1.5".
		/// </summary>
		public string GetWeight(int weight)
		{
			int weightAbs = JMath.Abs(weight);
			string strWeight = (weightAbs / 10) + "." + (weightAbs % 10);
			if(weight < 0)
			{
				strWeight = "-" + strWeight; 
			}

			return strWeight;
		}

		public string GetWeight(int weight, int figInt)
		{
			// The integer part is padded by StringUtil.FormatString to figInt digits, and one
			// decimal digit is appended.
			return StringUtil.FormatString(JString.ValueOf(weight / 10),figInt) + "." + (weight % 10);
		}
		
		public int GetStaminaMax()
		{
			return GetStaminaMax((int)save_.ints[24]);
		}
		/// <summary>
		/// The base is 14. From rank 2, rank − 1 is added after tiered compression. For example,
		/// rank 10 gives n = 9, then 3 + 6*100/230 = 5, so st = 19. The result is then limited with
		/// ClampMax(st, 60).
		/// </summary>
		public int GetStaminaMax(int rank)
		{
			int st = 14;

			if(2 <= rank)
			{
				int n = rank - 1;
				if(3 < n)  n = 3 + (n - 3) * (100) / 230;
				if(18 < n) n = 18 + (n - 18) * (100) / 150;
				if(30 < n) n = 30 + (n - 30) * (100) / 150;

				st += n;
			}

			st = ClampMax(st, 60);

			return st;
		}

		public int GetStaminaTime()
		{
			// 300 is scaled by a percent ratio. For example, a ratio of 80 gives 240.
			return 300 * GetReviseStaminaRatio() / 100;
		}

		public void Employ(Character chara)
		{
			chara.ChangeState(2);
			members_.AddElement(chara);

			chara.auraLevel_ = -1;
			chara.useAuraType_ = -1;

			if(chara.IsMercenary())
			{
				chara.mercenarySortieMax_ = 16;
			}

			// 雇用されたキャラクターをMembersリストの中で正しい位置に設定する
			// "シートが私物化";"機付長";その他雇用キャラ
			int[] charaOrder = new int[members_.Size()];
			// Members are ranked type_ 3 first, type_ 4 second and everything else last.
			for (int n = 0; n < members_.Size(); n++)
			{
				Character roopChara = (Character)members_.ElementAt(n);

				if (roopChara.type_ == 3)
				{
					// "シートが私物化"

					charaOrder[n] = 0;
				}
				else if (roopChara.type_ == 4)
				{
					// "機付長"

					charaOrder[n] = 1;
				}
				else
				{
					charaOrder[n] = 2;
				}
			}
			// This bubble sort only swaps strictly out-of-order neighbours, so members within a
			// group keep their relative order. charaOrder is swapped in step so it stays aligned
			// with members_.
			for (int n = 0; n < members_.Size()-1; n++)
			{
				for (int m = members_.Size()-1; m > n; m--)
				{
					if (charaOrder[m - 1] > charaOrder[m])
					{
						Util.ArrayChange(members_, m - 1, m);
						Util.ArrayChange(charaOrder, m - 1, m);
					}
				}
			}

			// Picks a sortie slot for the new member among slots not held by a state 2 pilot.
			// Earlier slots score higher, and a slot with a plane gets +100. For example, with 4
			// slots, slot 3 with a plane scores 101 and beats slot 0 without one, which scores 4.
			// If every slot holds a state 2 pilot, no slot is assigned.
			int lastR = -1;
			int lastIdx = -1;
			for (int n = 0; n < sortiePilots_.Length; n++)
			{
				if (sortiePilots_[n] != null && sortiePilots_[n].state_ == 2) continue;

				int roop = sortiePilots_.Length - n;

				if (sortiePlanes_[n] != null) roop += 100;

				if (lastR < roop)
				{
					lastR = roop;
					lastIdx = n;
				}
			}
			if (lastIdx != -1)
			{
				sortiePilots_[lastIdx] = chara;
			}

			JobData job = chara.GetJob();
			// A job in state 0 is asked to Find, and any exception from it is ignored so hiring
			// still completes.
			if (job.state_ == 0)
			{
				try
				{
					job.Find(false);
				}catch(Exception)
				{
				}
			}
		}
		public void Layoff(Character chara)
		{
			// The id stored in save_.ints[72] is cleared only when it belongs to this type 4
			// character.
			if(chara.type_ == 4
			&& (int)this.save_.ints[72] == chara.id_)
			{
				this.save_.ints[72] = -1;
			}

			chara.plane_ = null;
			chara.auraLevel_ = -1;
			chara.useAuraType_ = -1;

			// 配置を解除
			if (chara.room_ != null)
			{
				HangarFloor hf = chara.room_;
				for (int n = 0; n < hf.charas_.Length; n ++)
				{
					if (hf.charas_[n] == chara) hf.charas_[n] = null;
				}

				chara.room_ = null;
			}

			// ハンガー内のキャラクター削除
			RoomObject ro = hangar_.SearchRoomObject(0, chara);
			if (ro != null)
			{
				hangar_.roomObjects_.RemoveElement(ro);
			}

			// ゲーム内のキャラクター削除
			ro = frmGame_.GetRoomObject(0, chara);
			if (ro != null)
			{
				pubObjects_.RemoveElement(ro);
			}

			chara.ChangeState (1);
			members_.RemoveElement (chara);

			for(int n = 0 ; n < sortiePilots_.Length ; ++ n)
			{
				if(sortiePilots_[n] != chara) continue;

				// 編成リストから削除
				sortiePilots_[n] = null;

				// 搭乗機体が搭乗していれば削除
				sortiePlanes_[n] = null;
			}

			// When the flag is not yet set and no mercenaries remain, the flag is set and
			// UpdateFreeMercenary runs.
			if(!Check(FLAG_FREE_MERCENARY))
			{
				if(GetMercenaryNum() <= 0)
				{
					On (FLAG_FREE_MERCENARY);
					UpdateFreeMercenary();
				}
			}
		}

		public void AddAirplane(Airplane airplane)
		{
			// The first added airplane sets save_.ints[101] to 1. Later additions leave it
			// unchanged.
			if((int)save_.ints[101] == 0)
			{
				save_.ints[101] = 1;
			}

			airplanes_.AddElement(airplane);
		}
		public void RemoveAirplane(Airplane airplane )
		{
			// A running workshop task is cancelled first. Exceptions from the lookup or the cancel
			// are ignored so removal still proceeds.
			if(airplane.IsWorking())
			{
				try
				{
					HangarFloor floor = airplane.GetWorkshop();
					if (floor.laboTask_ != null)
					{
						floor.laboTask_.Cancel();
					}
				}
				catch (Exception)
				{
					// Do nothing
				}
			}

			if (airplane.hangar_ != null)
			{
				HangarFloor hf = airplane.hangar_;
				for (int n = 0; n < hf.planes_.Length; n ++)
				{
					if (hf.planes_[n] == airplane) hf.planes_[n] = null;
				}

				airplane.hangar_ = null;
			}

			// ハンガー内の格納飛行機を削除
			RoomObject ro = hangar_.SearchRoomObject(1, airplane);
			if (ro != null)
			{
				hangar_.roomObjects_.RemoveElement(ro);
			}

			airplanes_.RemoveElement(airplane);
		}

		/// <summary>
		/// Swaps planes between crew. If another member already flies airplane, that member gets
		/// the pilot's old plane. For example, if A flies P1 and B flies P2, SetBoardingAirplane(A,
		/// P2) leaves A on P2 and B on P1. With a null airplane the loop is skipped and only the
		/// pilot is unboarded.
		/// </summary>
		public void SetBoardingAirplane(Character pilot, Airplane airplane)
		{
			Character oldPilot = null;
			Airplane oldPlane = null;

			for (int n = 0; airplane != null && n < members_.Size(); n++)
			{
				Character c = (Character)members_.ElementAt(n);
				if (c != pilot && c.plane_ == airplane) oldPilot = c;
			}

			if(pilot != null) oldPlane = pilot.plane_;

			if(pilot != null) pilot.plane_ = airplane;

			if(oldPilot != null) oldPilot.plane_ = oldPlane;
		}

		public void ClearEffectObjects()
		{
			// Effects are marked not alive before the list is emptied, so anything still holding
			// one sees alive_ false.
			for (int n = effectObjects_.Size() - 1; n >= 0; --n)
			{
				Effect ef = (Effect)effectObjects_.ElementAt(n);
				ef.alive_ = false;
			}
			effectObjects_.RemoveAllElements();
		}

		public void ClearEffectObjects(game.field.Viewport view)
		{
			for (int n = effectObjects_.Size() - 1; n >= 0; --n)
			{
				Effect ef = (Effect)effectObjects_.ElementAt(n);

				if(ef.view_ == view)
				{
					ef.alive_ = false;
					effectObjects_.RemoveElementAt(n);
				}
			}
		}

		public void ClearEffectObjects(Fighter fighter)
		{
			for (int n = effectObjects_.Size() - 1; n >= 0; --n)
			{
				Effect ef = (Effect)effectObjects_.ElementAt(n);

				// Effects with Check(4) survive this clear. Those are the effects that
				// AddEffectObject keeps in absolute coordinates rather than relative to the
				// fighter.
				if(ef.fighter_ == fighter && !ef.Check(4))
				{
					ef.alive_ = false;
					effectObjects_.RemoveElementAt(n);
				}
			}
		}

		public void UpdateEffectObjects()
		{
			for (int n = effectObjects_.Size() - 1; n >= 0; --n)
			{
				Effect ef = (Effect)effectObjects_.ElementAt(n);
				// An effect is removed when it is already dead or when Update returns true.
				if (!ef.alive_ || ef.Update())
				{
					ef.alive_ = false;
					effectObjects_.RemoveElementAt(n);
				}
			}
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int id, int x, int y, int h, int depth)
		{
			// The overload chain fills defaults: flag 0, rotate {90}, scale 100 and delay 0. id
			// overloads look up effectData_[id], and script overloads pass null data.
			return AddEffectObject(view, fighter, id, x, y, h, depth, 0, new float[]{90});
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int id, int x, int y, int h, int depth, int flag)
		{
			return AddEffectObject(view, fighter, id, x, y, h, depth, flag, new float[]{90});
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate)
		{
			return AddEffectObject(view, fighter, id, x, y, h, depth, flag, rotate, 100);
		}
		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate, int scale)
		{
			return AddEffectObject(view, fighter, effectData_[id], null, x, y, h, depth, flag, rotate, scale, 0);
		}
		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int id, float x, float y, float h, int depth, int flag, float[] rotate, int scale , int delay)
		{
			return AddEffectObject(view, fighter, effectData_[id], null, x, y, h, depth, flag, rotate, scale, delay);
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int[][][] effectScript, int x, int y, int h, int depth)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, 0, new float[]{90});
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int[][][] effectScript, int x, int y, int h, int depth, int flag)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, flag, new float[]{90});
		}

		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate)
		{
			return AddEffectObject(view, fighter, effectScript, x, y, h, depth, flag, rotate, 100);
		}
		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale)
		{
			return AddEffectObject(view, fighter, null, effectScript, x, y, h, depth, flag, rotate, scale, 0);
		}
		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale, int delay)
		{
			return AddEffectObject(view, fighter, null, effectScript, x, y, h, depth, flag, rotate, scale, delay);
		}
		public Effect AddEffectObject(game.field.Viewport view, Fighter fighter, EffectData data, int[][][] effectScript, float x, float y, float h, int depth, int flag, float[] rotate, int scale, int delay)
		{
			Effect ef = new Effect();

			if(data != null)
			{
				ef.Init(view, fighter, data);
			}else
			{
				ef.Init(view, fighter, null, null, effectScript);

				// Script-only effects default to a base rotation of 90, which rotate[1] overrides.
				ef.baseRotate_ = 90;
				if(rotate != null && 1 < rotate.Length) ef.baseRotate_ = rotate[1];
			}

			ef.flag_ |= flag;

			// 弾の表示の向きは左右が基本なので上右向き90で調整
			float r = 90;
			if (rotate != null && 0 < rotate.Length) r = rotate[0];
			// The drawn angle is rotate[0] minus the base. For example, rotate {180} with base 90
			// gives 90.
			r -= ef.baseRotate_;

			ef.delay_ = delay;

			ef.param_[0] = x;
			ef.param_[1] = y;
			ef.param_[2] = h;
			ef.param_[7] = depth;

			ef.param_[10] = scale;
			ef.param_[11] = scale;

			// Effects attached to a fighter without Check(4) store position, height and depth
			// relative to that fighter.
			if (ef.fighter_ != null && !ef.Check(4))
			{
				ef.param_[0] -= fighter.x_;
				ef.param_[1] -= fighter.y_;
				ef.param_[2] -= fighter.h_;
				ef.param_[7] -= fighter.GetDepth();
			}

			if(ef.data_ != null && ef.data_.fixedRotate_)
			{
				ef.param_[8] = 0;
			}else
			{
				ef.param_[8] = r;
			}

			// The effect is added to the list before ExecuteScript runs, so the script runs on an
			// effect that is already registered.
			effectObjects_.AddElement(ef);

			ef.ExecuteScript();

			return ef;
		}

		public Effect GetEffectObject(int id)
		{
			for (int n = 0 ; n < effectObjects_.Size() ; ++n)
			{
				Effect o = (Effect)effectObjects_.ElementAt(n);
				// Returns the first effect with a matching id, or null if none matches.
				if(o.id_ == id) return o;
			}
			return null;
		}

		public void RenderEffectObjects(game.field.Viewport view, int ofsX, int ofsY )
		{
			effectObjectBuffer_.RemoveAllElements();

			// Every effect is rendered in list order, and each one receives the view.
			for (int n = 0; n < effectObjects_.Size(); ++n)
			{
				Effect ef = (Effect)effectObjects_.ElementAt(n);

				ef.Render(view, ofsX, ofsY);
			}
		}
	}
}
