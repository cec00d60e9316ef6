/*
 * Part of SubForm that draws a viewport scene and lobby player rows, builds the purchasable
 * billing list with one entry per series, and offers static line, rectangle and gradient helpers.
 * It also finishes lab tasks, records which pilot flies which airplane, runs the lottery in two
 * steps, and converts between airplanes and list ids. The lottery steps share state through
 * qlist1_ (per-slot flag columns), list2_ (picked slots), qlist3_ with selects_[1] (chosen draw
 * option) and mode_/frame_. lotteryDecide must run before lotteryRun, because lotteryRun reads the
 * list2_ that lotteryDecide fills. Many members, such as qlist1_, ary1_ and ary3_, hold different
 * data depending on type_.
 */
using System;
using UnityEngine;
using bririlin.unity.native;
using bririlin.unity.surface;
using system.friend;
using system.friend.ui;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.graph;
using java.util;
using game;
using game.ui;
using game.room;
using data;
using game.@field;
using main;
using system.billing;
using system.billing.ui;
using bririlin.unity.ad;

namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable
{


	/**
	 * @brief viewportを描画
	 * @param g グラフィックインスタンス
	 * @param bx 描画左上の座標
	 * @param by 描画左上の座標
	 * @param bw 描画領域の横幅
	 * @param bh 描画領域の縦幅
	 * @param drawFigter ファイターを描画するかどうか
	 */
	private void  DrawViewport(Graphics g, int bx, int by, int bw, int bh, bool drawFigter = true)
	{
		// The viewport is sized to the target area first, so the view rect and camera read back
		// next reflect this call's area.
		viewport_.SetViewportRect(bx, by, bw, bh);
		int[] vr = viewport_.GetViewRect();
		float[] cameraSt = viewport_.GetCamera();
		// Screen position of the scene centre: the centre of the view rect shifted by the camera.
		// For example, vr={0,0,200,100} and camera {10,5,3} give vcx=0+100-10=90 and
		// vcy=0+50+3-5=48.
		int vcx = (int)(vr[0] + vr[2] / 2 - cameraSt[0]);
		int vcy = (int)(vr[1] + vr[3] / 2 + cameraSt[2] - cameraSt[1]);
		// All drawing below is clipped to the given area until ClearClip at the end.
		g.SetClip(bx, by, bw, bh);
		// The z-sort list is cleared before the background and effects are rendered, then sorted
		// and drawn at the end.
		apdat_.ClearZSortObjects();
		apdat_.RenderZBackGround(viewport_, apdat_.field_, loopCounter_);
		if (fighter_ != null && drawFigter)
		{
			unit_.fighter_.Render(vcx, vcy);
		}
		if (drawFigter)
		{
			apdat_.RenderVapour(viewport_, vcx, vcy);
		}
		apdat_.Zsort(0);
		apdat_.DrawZSortObjects(g, 0, false);
		g.ClearClip();
	}


	private void  DrawLobbyPlayer(Graphics g, int x, int y, LobbyPlayer player, bool focus)
	{
		// sx is the inset for emblem, rank and team name; the member area starts 80 pixels right
		// of x at lvx.
		int sx = x + 5;
		int lvx = x + 80;
		// The row's width and height come from the bounding rect of frame 10 in resLobby_, so the
		// layout follows that sprite's size.
		int w = apdat_.resLobby_.seb[10].GetBoundingRect()[2];
		int h = apdat_.resLobby_.seb[10].GetBoundingRect()[3];
		apdat_.resLobby_.DrawSeb(g, x, y, 10, focus ? 1 : 0);

		int nc = focus ? AppData.COLOR_SELECT_TEXT : AppData.COLOR_FONT_BLACK;
		int nl = y;
		
		// The friend is looked up by the player's id as a string. An extra corner sprite is drawn
		// only for a known friend whose state is 3.
		Friend f = MyFriend.GetInstance().GetFriend(player.friendId_.ToString ());
		if(f != null){
			if( f.state_.Get() == 3){
				// Every scaled draw pushes a 0.67 scale matrix and pops it right after, so the
				// scale never leaks into later drawing.
				g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f,0.67f,0,0));
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 99, 0);
				g.PopMatrix();
			}
		}
		
		
		apdat_.DrawEmblem(g, sx, y + 14, player.emblem_, 0);
		g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f,0.67f,0,0));
		apdat_.resGame_.DrawSeb(g, sx + 21, y + 4, 10, 1);
		apdat_.DrawNumImage(g, 83, player.rank_, sx + 21 + 15 + 1, y + 4, 0, 0);
		g.PopMatrix();
		g.PushFont(10);
		g.SetColor(30, 30, 30);
		// Team name width is limited to the space between its start and 5 pixels before the member
		// area.
		g.DrawText(player.teamName_, sx + 21, y + 12, (lvx - 5) - (sx + 21), 0);
		g.PopFont();

		g.PushFont(10);
		for (int i = 0; i < player.members_.Length; i ++)
		{
			// rt is member i's slot within the span from lvx+5 to x+w-5; rt[0] is its left edge
			// and anchors everything drawn for that member.
			int [] rt = apdat_.GetEvenlyDivisionArea(lvx + 5, x + w - 5, 10, i, 2);
			Character m = player.members_[i];
			// A null member leaves its slot empty, but later members keep their own slots.
			if (m == null)
			{
				continue;
			}
			int my = y + h - 3;
			g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f,0.67f,0,0));
			apdat_.DrawHuman(g, rt[0] + 5, my, 2, apdat_.GetBodyFrame(2, loopCounter_), m, 0, 0, -1);
			apdat_.resCom_.DrawSebAnchor(g, rt[0] + 15, my, 10, 0, 64);
			apdat_.DrawNumImage(g, 88, m.level_, rt[0] + 15 + 10, my, 0, 64);
			g.PopMatrix();
			g.PushFont(6);
			// The job name uses the selection color when focused and a fixed blue otherwise.
			TextLayout.Draw(g, apdat_.jobData_[m.job_].name_, rt[0] + 15, my - 9 - 6, 44, 6, focus ? nc : Graphics.GetColorOfRGB(60, 100, 200), 32, 0);
			g.PopFont();

			int sn = m.GetEquipSkillMax();
			g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f,0.67f,0,0));
			// Skill icons fill two rows per column: k/2 picks the column and k%2 the row. For
			// example, k=3 sits at column 1 (+10 x) and row 1 (+10 y).
			for (int k = 0; k < sn; k ++)
			{
				apdat_.DrawIcon(g, rt[0] + 42 + k / 2 * 10, y + k % 2 * 10 + 3, m.GetEquipSkill(k), (int)m.skillLevel_[k], true);
			}
			g.PopMatrix();
		}
		g.PopFont();
	}


	/** @brief 購入候補リストを更新 */
	public void  UpdateSaleList()
	{
		MyBilling billing = MyBilling.GetInstance();
		BillingItem[] items = billing.GetSales();
		
		// tempGroup maps each sale item to a group index, with -1 meaning not yet grouped.
		int[] tempGroup = new int[items.Length];
		for (int i = 0; i < tempGroup.Length; i ++)
		{
			tempGroup[i] = -1;
		}
		
		int maxGroup = 0;
		// Each ungrouped item opens a new group. If it has a series number, every later item with
		// a series number and the same series name joins that group. Items without a series form a
		// group of one.
		for (int i = 0; i < items.Length; i ++)
		{
			if (tempGroup[i] != -1)
			{
				continue;
			}
			BillingItem baseItem = items[i];
			if (baseItem.GetSeriesNumber() != -1)
			{
				for (int j = i + 1; j < items.Length; j ++)
				{
					if (items[j].GetSeriesNumber() != -1 && items[i].GetSeriesName().Equals(items[j].GetSeriesName()))
					{
						tempGroup[j] = maxGroup;
					}
				}
			}
			tempGroup[i] = maxGroup;
			maxGroup ++;
		}
		
		Vector newList = new Vector();
		// For each group the entry shown is the state-0 item with the lowest series number, or, if
		// there is none, the highest-numbered item among the others. Example: numbers 1,2,3 with
		// states nonzero,0,0 choose #2; if all are nonzero, #3.
		for (int g = 0; g < maxGroup; g ++)
		{
			BillingItem lastItem = null;
			BillingItem firstItem = null;
			// Sentinels so that the first matching item always replaces them.
			int firstNumber = int.MaxValue;
			int lastNumber = int.MinValue;
			for (int i = 0; i < tempGroup.Length; i ++)
			{
				if (tempGroup[i] != g)
				{
					continue;
				}
				BillingItem item = items[i];
				if (item.GetState() == 0)
				{
					if (item.GetSeriesNumber() < firstNumber)
					{
						firstNumber = item.GetSeriesNumber();
						firstItem = item;
					}
				}
				else
				{
					if (item.GetSeriesNumber() > lastNumber)
					{
						lastNumber = item.GetSeriesNumber();
						lastItem = item;
					}
				}
			}
			
			if (firstItem != null)
			{
				newList.AddElement(firstItem);
			}
			else if (lastItem != null)
			{
				newList.AddElement(lastItem);
			}
		}
		
		// Only the medal shop types publish the list into aryList_[1], each item wrapped in a
		// DataPack with option -1.
		if (type_ == TYPE_MEDAL_SHOP || type_ == TYPE_MEDAL_SHOP2)
		{
			Vector items_packs = new Vector();
			for (int i = 0; i < newList.Size(); i ++)
			{
                BillingItem pack = (BillingItem)newList.ElementAt(i);
				items_packs.Add(new DataPack(pack).SetOption(-1));
			}
			aryList_[1] = items_packs;
			// While page 1 is shown, select_ is clamped into the new list range before the scroll
			// refresh. On an empty list the second clamp leaves select_ at -1.
			if (page_ == 1 )
			{
				//ホイールの位置更新
				if( select_ < 0 ) select_ = 0;
				if( select_ > aryList_[page_].Size() - 1 ) select_ = aryList_[page_].Size() - 1;
				ScrollUpdate( aryList_[page_].Size() , SHOW_MEDALSHOP_H , select_ );
			}
		}
	}


	public static void  DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color)
	{
		g.SetColor(color);
		g.DrawLine(x1, y1, x2, y2);
	}

	public static void  DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color)
	{
		g.SetColor(color);
		// Devices reported as weak get a solid line instead of dots.
		if (KairoPlugin.IsWeakDrawDevice())
		{
			g.DrawLine(x1, y1, x2, y2);
			return ;
		}
		// Draws a short segment every 3 pixels from x1 up to but not including x2, so x1=0 and
		// x2=10 draw at 0, 3, 6 and 9. If x2<=x1, nothing is drawn.
		for (int i = x1; i < x2; i += 3)
		{
			g.DrawLine(i, y1, i + 1, y2);
		}
	}

	public static void  DrawRect(Graphics g, int x, int y, int width, int height, int color)
	{
		g.SetColor(color);
		g.DrawRect(x, y, width, height);
	}

	public static void  DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
	{
		g.SetColor(color1);
		g.DrawRect(x, y, width, height);
		g.SetColor(color2);
		// The second outline is inset by one pixel on every side; DrawRect3 adds a third at two
		// pixels.
		g.DrawRect(x + 1, y + 1, width - 2, height - 2);
	}

	public static void  DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
	{
		g.SetColor(color1);
		g.DrawRect(x, y, width, height);
		g.SetColor(color2);
		g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		g.SetColor(color3);
		g.DrawRect(x + 2, y + 2, width - 4, height - 4);
	}

	public static void  FillRect(Graphics g, int x, int y, int width, int height, int color)
	{
		g.SetColor(color);
		g.FillRect(x, y, width, height);
	}

	public static void  FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
	{
		// An outline in color1 with the interior filled in color2, inset by one pixel.
		DrawRect(g, x, y, width - 1, height - 1, color1);
		FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
	}

	public static void  FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
	{
		DrawRect(g, x, y, width - 1, height - 1, color1);
		DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
		FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
	}

	public static void  FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
	{
		DrawRect(g, x, y, width - 1, height - 1, color1);
		DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
		DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
		FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
	}

	public static void  FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
	{
		// An outline, then a color2 shade along the bottom and right edges just inside it, then
		// the interior fill.
		DrawRect(g, x, y, width - 1, height - 1, color1);
		DrawLine(g, x + 1, y + (height - 2), x + (width - 2), y + (height - 2), color2);
		DrawLine(g, x + (width - 2), y + 1, x + (width - 2), y + (height - 2), color2);
		FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
	}

	public static void  DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2)
	{
		// One-pixel color1 lines top and bottom with a color2 band between them; the band is
		// height-2 tall.
		FillRect(g, x, y, width, 1, color1);
		FillRect(g, x, y + 1, width, height - 2, color2);
		FillRect(g, x, y + height - 1, width, 1, color1);
	}

	public static void  DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
	{
		// Empty or negative areas draw nothing.
		if (w <= 0 || h <= 0)
		{
			return ;
		}
		int cdx = dx;
		int cdy = dy;
		int dx2 = dx + w;
		int dy2 = dy + h;
		// The color changes once per 4-pixel band, with h/4+1 steps in total. For example, h=20
		// gives 6 steps, so red from 0 to 120 rises by 20 per band.
		double diff_r = (dr - sr) / (double)(h / 4 + 1);
		double diff_g = (dg - sg) / (double)(h / 4 + 1);
		double diff_b = (db - sb) / (double)(h / 4 + 1);
		// sy starts the colors sy/4 bands in, so drawing a lower part of a larger gradient matches
		// the full one.
		double nr = sr + (sy / 4) * diff_r;
		double ng = sg + (sy / 4) * diff_g;
		double nb = sb + (sy / 4) * diff_b;
		while (cdy < dy2)
		{
			// Each channel is clamped to 0..255 before use, because the running values can pass
			// the end color.
			nr = nr > 255 ? 255 : nr;
			nr = nr < 0 ? 0 : nr;
			ng = ng > 255 ? 255 : ng;
			ng = ng < 0 ? 0 : ng;
			nb = nb > 255 ? 255 : nb;
			nb = nb < 0 ? 0 : nb;
			g.SetColor(Graphics.GetColorOfRGB((int)nr, (int)ng, (int)nb));
			int h2 = 0;
			// The first band is sy%4 tall when sy is not a multiple of 4, so later bands line up
			// with the full gradient's 4-pixel grid. For example, sy=6 gives a 2-pixel band, then
			// 4-pixel bands. The last band is cut to end at dy+h.
			if (cdy == dy && sy % 4 != 0)
			{
				h2 = (sy % 4);
			}
			else
			{
				if (cdy + 4 > dy2)
				{
					h2 = dy2 - cdy;
				}
				else
				{
					h2 = 4;
				}
			}
			g.FillRect(cdx, cdy, w, h2);
			cdy += h2;
			nr += diff_r;
			ng += diff_g;
			nb += diff_b;
		}
	}





	public game.field.BattleTarget GetSelectTarget()
	{
		// Target selection asks the CommandBox singleton. Arms selection indexes battleTargets_ by
		// row selects_[1] and column selects_[0], returning null when either array is null or out
		// of range.
		if (type_ == TYPE_TARGET_SELECT)
		{
			return CommandBox.GetInstance().GetSelectTarget();
		}
		else if (type_ == TYPE_ARMS_SELECT)
		{
			if (battleTargets_ == null || selects_ == null)
			{
				return null;
			}
			int sx = selects_[0];
			int sy = selects_[1];
			if (0 <= sy && sy < battleTargets_.Length && 0 <= sx && sx < battleTargets_[sy].Length)
			{
				return battleTargets_[sy][sx];
			}
		}
		return null;
	}

	/** @brief 改装・強化完了処理 */
	public void  LaboTaskFinish(HangarFloor floor)
	{
		// Each workTask_ entry wt is applied in order: wt[0]==-1 installs the next workData_ entry
		// into slot wt[1], wt[1]==-1 empties slot wt[0], and otherwise the two slots are
		// exchanged. workData_ is consumed from the front, so its order must match the install
		// entries.
		LaboTask task = floor.laboTask_;
		if (task.type_ == 1)
		{
			Airplane ap = task.target_.GetPlane();
			for (int i = 0; i < task.workTask_.Size(); i ++)
			{
				int[] wt = (int[])task.workTask_.ElementAt(i);
				if (wt[0] == -1)
				{
					DataPack pack = (DataPack)task.workData_.FirstElement();
					task.workData_.RemoveElementAt(0);
					ap.Equip(pack.GetParts(), 0, wt[1]);
				}
				else if (wt[1] == -1)
				{
					ap.Equip((Parts)null, 0, wt[0]);
				}
				else
				{
					Parts buf = ap.parts_[0][wt[0]];
					ap.parts_[0][wt[0]] = ap.parts_[0][wt[1]];
					ap.parts_[0][wt[1]] = buf;
				}
			}
			// Both queues are emptied after applying them, so finishing again does not replay the
			// work.
			task.workTask_.RemoveAllElements();
			task.workData_.RemoveAllElements();
			SubForm sub = new SubForm(TYPE_IMPROVE_FINISH);
			sub.floor_ = floor_;
			Push(sub);
		}
		else if (task.type_ == 0)
		{
			Parts parts = task.target_.GetParts();
			Parts.ReinforceSlot[] rfs = parts.reinforceSlot_;
			for (int i = 0; i < task.workTask_.Size(); i ++)
			{
				int[] wt = (int[])task.workTask_.ElementAt(i);
				if (wt[0] == -1)
				{
					DataPack pack = (DataPack)task.workData_.FirstElement();
					task.workData_.RemoveElementAt(0);
					Item item = pack.GetItem();
					rfs[wt[1]].itemId_ = item.GetItemId();
					rfs[wt[1]].quality_ = item.GetQuality();
				}
				else if (wt[1] == -1)
				{
					int dremoveItemId = rfs[wt[0]].itemId_;
					int dremoveItemQuality = rfs[wt[0]].quality_;
					rfs[wt[0]].itemId_ = -1;
					rfs[wt[0]].quality_ = 0;
					// A removed item goes back to stock only if the slot held one and wt[3] is
					// positive.
					if (dremoveItemId != -1 && wt[3] > 0)
					{
						apdat_.GetItem(dremoveItemId, dremoveItemQuality).AddStock(1);
					}
				}
				else
				{
					int buf1 = rfs[wt[0]].itemId_;
					int buf2 = rfs[wt[0]].quality_;
					rfs[wt[0]] = rfs[wt[1]];
					rfs[wt[1]].itemId_ = buf1;
					rfs[wt[1]].quality_ = buf2;
				}
			}
			task.workTask_.RemoveAllElements();
			task.workData_.RemoveAllElements();
			SubForm sub = new SubForm(TYPE_REINFORCE_FINISH);
			sub.floor_ = floor_;
			Push(sub);
		}
		else if (task.type_ == 3)
		{
			// Task type 3 only opens its finish form, and type 4 raises an event and stops the
			// task; other types do nothing.
			SubForm sub = new SubForm(TYPE_ANALYZE_FINISH);
			sub.floor_ = floor_;
			Push(sub);
		}
		else if (task.type_ == 4)
		{
			TechnologyData data = task.target_.GetTechnology();
			// The event text is the technology name and its next level joined by a tab, with the
			// technology id as data.
			apdat_.ExecEvent(554, data.name_ + "\t" + (data.level_ + 1), new int[]{data.id_});
			task.Stop();
		}
	}

	/** @brief 出撃履歴を記録 */
	public void  RecordSortie()
	{
		if (area_ != null && area_.IsChallenge())
		{
			// Here qlist1_ rows hold a character index in [0] and an airplane index in [1], with
			// -1 for none.
			for (int i = 0; i < qlist1_.Length; i ++)
			{
				Character pilot = qlist1_[i][0] == -1 ? null : apdat_.characters_[qlist1_[i][0]];
				Airplane airplane = qlist1_[i][1] == -1 ? null : (Airplane)apdat_.airplanes_.ElementAt(qlist1_[i][1]);
				if (pilot != null && airplane != null)
				{
					pilot.lastPlaneId_ = airplane.id_;
				}
				// In a challenge, only pilots already in sortiePilots_ are updated. The plane is
				// first cleared from every slot, then put in that pilot's slot, so it appears in
				// one slot at most.
				if (pilot != null && airplane != null)
				{
					for (int j = 0; j < apdat_.sortiePilots_.Length; j ++)
					{
						if (apdat_.sortiePilots_[j] != pilot)
						{
							continue;
						}
						for (int k = 0; k < apdat_.sortiePlanes_.Length; k ++)
						{
							if (apdat_.sortiePlanes_[k] == airplane)
							{
								apdat_.sortiePlanes_[k] = null;
							}
						}
						apdat_.sortiePlanes_[j] = airplane;
					}
				}
			}
		}
		else
		{
			// Outside challenges the sortie arrays are overwritten slot by slot, so they must be
			// at least as long as qlist1_. A pilot without a plane gets lastPlaneId_ -1.
			for (int i = 0; i < qlist1_.Length; i ++)
			{
				Character pilot = qlist1_[i][0] == -1 ? null : apdat_.characters_[qlist1_[i][0]];
				Airplane airplane = qlist1_[i][1] == -1 ? null : (Airplane)apdat_.airplanes_.ElementAt(qlist1_[i][1]);
				if (pilot != null)
				{
					pilot.lastPlaneId_ = airplane == null ? -1 : airplane.id_;
				}
				apdat_.sortiePilots_[i] = pilot;
				apdat_.sortiePlanes_[i] = airplane;
			}
		}
	}

	/** @brief ガチャの排出戦力を決定 */
	private void  lotteryDecide()
	{
		// Mode 2 with frame 0 starts the decided phase; the result vectors are reset for the
		// coming run.
		mode_ = 2;
		frame_ = 0;
		ary1_ = new Vector();
		ary2_ = new Vector();
		ary3_ = new Vector();
		System.Collections.Generic.List<int[]> rat = new System.Collections.Generic.List<int[]>();
		for (int i = 0; i < 12; i ++)
		{
			rat.Add( new int[]{
				i * 16,
				0,
				0
			});
		}
		// 選択状況をクリア
		for (int i = 0; i < qlist1_.Length; i ++)
		{
			// Here qlist1_ rows are lottery slots. Columns from 1 on are per-draw flags and are
			// reset, while column 0 is kept.
			for (int j = 1; j < qlist1_[i].Length; j ++)
			{
				qlist1_[i][j] = 0;
			}
		}

		// A rare lot marks every slot's column 2 before the guaranteed slots are chosen.
		if (lot_.rare_ > 0)
		{
			// 確定演出は全て黄色
			for (int i = 0; i < qlist1_.Length; i ++)
			{
				qlist1_[i][2] = 1;
			}
		}

		// 確定演出の決定
		int ant = 2;
		if (lot_.id_ == 2)
		{
			ant = 4;
		}
		// Picks ant distinct slots (2, or 4 when the lot id is 2) and sets columns 2 and 3. Column
		// 3 later makes that slot's draw use the guaranteed mode of MakeLotteryItem. qlist1_ must
		// hold at least ant rows for this loop to end.
		while (ant > 0)
		{
			int n1 = Util.Random(qlist1_.Length);
			if (qlist1_[n1][3] == 1)
			{
				continue;
			}
			qlist1_[n1][2] = 1;
			qlist1_[n1][3] = 1;
			ant --;
		}
		
		list1_ = new int[4];
		list1_[2] = 0;
		list1_[3] = 0;
		// 抽選決定
		int rn = qlist3_[selects_[1]][1];
		list2_ = new int[rn];
		Util.ArrayInit(list2_, -1);
		for (int i = 0; i < list2_.Length; i ++)
		{
			int n1 = Util.Random(qlist1_.Length);
			if (Util.Search(list2_, n1, 0, -1) != -1)
			{
				i --;
				continue;
			}
			list2_[i] = n1;
		}
	}
	
	
	/** @brief ガチャの排出戦力を抽選 */
	private void  lotteryRun()
	{
		Vector tmpair = new Vector();
		
		int[] sorted = new int[list2_.Length];
		for (int i = 0; i < list2_.Length; i ++)
		{
			sorted[i] = list2_[i];
		}
		// A bubble sort makes the items be drawn in slot order, while list2_ keeps the order in
		// which slots were picked.
		for (int i = 0; i < sorted.Length - 1; i ++)
		{
			for (int j = sorted.Length - 1; j > i; j --)
			{
				if (sorted[j - 1] > sorted[j])
				{
					Util.ArrayChange(sorted, j - 1, j);
				}
			}
		}
		
		// These flags, indexed by data id, keep the same airplane, part or item from appearing
		// twice in one run. A repeat is simply drawn again.
		bool[] multiAirplane = new bool[apdat_.airplaneData_.Length];
		bool[] multiParts = new bool[apdat_.partsData_.Length];
		bool[] multiItem = new bool[apdat_.itemData_.Length];
		
		Vector results = new Vector();
		System.Collections.Generic.List<DataPack> bufs = new System.Collections.Generic.List<DataPack>();
		
		for (int i = 0; i < sorted.Length; i ++)
		{
			int n = sorted[i];
			DataPack pack = null;
			while (true)
			{
				pack = MakeLotteryItem(qlist1_[n][3] == 1, false);
				if (pack.type_ == 2)
				{
					AirplaneData apd = pack.GetPlaneData(true);
					if (multiAirplane[apd.id_ ])
					{
						continue;
					}
					multiAirplane[apd.id_] = true;
				}
				else if (pack.type_ == 0)
				{
					PartsData apd = pack.GetPartsData(true);
					if (multiParts[apd.id_])
					{
						continue;
					}
					multiParts[apd.id_] = true;
				}
				else if (pack.type_ == 10)
				{
					ItemData apd = pack.GetItemData(true);
					if (multiItem[apd.id_])
					{
						continue;
					}
					multiItem[apd.id_] = true;
				}
				break;
			}
			
			// Each result is {pack, an 11-int array, null}. Every pack is also appended to
			// lotteryGiftBuffer_, and airplanes are collected for the resource update.
			int[] each = new int[11];
			results.AddElement(new object[]{pack, each, null});

			Airplane plane = pack.GetPlane();
			if (plane != null)
			{
				tmpair.AddElement(plane);
			}
			apdat_.lotteryGiftBuffer_.Add(pack);
		}
		
		Airplane[] aair = new Airplane[tmpair.Size()];
		for (int i = 0; i < tmpair.Size(); i ++)
		{
			aair[i] = (Airplane)tmpair.ElementAt(i);
		}
		apdat_.UpdateAirplaneResource(aair);
		
		ary1_ = new Vector();
		ary3_ = new Vector();
		// Lot type 1 puts each result in its own group in ary3_; other types put all results in
		// one group.
		if (lot_.type_ == 1)
		{
			for (int i = 0; i < results.Size(); i ++)
			{
				Vector a = new Vector();
				a.AddElement(results.ElementAt(i));
				ary3_.AddElement(a);
			}
			
		}
		else
		{
			ary3_.AddElement(results);
		}

		// Column 1 marks the picked slots as opened.
		for (int i = 0; i < list2_.Length; i ++)
		{
			int n = list2_[i];
			qlist1_[n][1] = 1;
		}

		mode_ = 4;
		frame_ = 0;
		apdat_.PlaySe(30);

		// A free draw only clears the free flag: it charges nothing and adds nothing to the
		// counts.
		if (lot_.free_)
		{
			lot_.free_ = false;
		}
		else
		{
			// Payment follows column 0 of the chosen option: 0 takes points, 1 takes medals
			// (counted first), 2 takes tickets from stock. The unit cost is multiplied by the draw
			// count, so 10 draws at 30 medals take 300.
			int da = qlist3_[selects_[1]][1];
			int dt = qlist3_[selects_[1]][0];
			if (dt == 0)
			{
				apdat_.SubPoint(lot_.GetPointCost() * da);
			}
			else if (dt == 1)
			{
				int ds = lot_.GetMedalCost() * da;
				Counter.CountUp(Counter.Type.Lottery, ds, lot_);
				apdat_.SubMedal(ds, 4, new int[0]);
			}
			else if (dt == 2)
			{
				ItemData id = lot_.GetTicket();
				id.AddStock(-da);
			}
			// 排出完了集計
			lot_.totalCount_ += da;
			if	(qlist3_[selects_[1]][0] == 0)
			{
				lot_.pointCount_ += da;
			}
		}

		// Saving comes after the results are buffered and the cost is taken, so both are stored
		// together.
		apdat_.AutoSave();
	}


	public void  DrawRetryButton(Graphics g, int x, int y, int useFrame = -1)
	{
		int dx = x;
		int dy = y;
		// A half-transparent black strip 50 pixels tall, centered on y, spans the full game width.
		g.SetColor(0, 0, 0, 128);
		g.FillRect(0, y - 25, view_.GetGameWidth(), 50);
		// The pressed look applies only in the idle state (useFrame -1) while the button's touch
		// area is held. The blend mode pushed here is popped near the end.
		bool tc = useFrame == -1 &&	view_.CheckTouch(3, 1507328);
		if (tc)
		{
			g.PushBlendMode(1, 255, 255, 255, 128);
		}
		g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.5f,0.5f,0,0));
		// The button animates through 6 frames, changing every 3 loops, and holds frame 0 while
		// pressed.
		apdat_.resField_.DrawSeb(g, dx, dy - 1, 58, tc ? 0 : loopCounter_ / 3 % 6);
		g.PopMatrix();
		
		// Only non-escort units of the player's group contribute pilots.
		System.Collections.Generic.List<Character> pilots = new System.Collections.Generic.List<Character>();
		for (int i = 0; i < apdat_.field_.myGroup_.units_.Length; i ++)
		{
			FieldUnit fu = apdat_.field_.myGroup_.units_[i];
			if (fu == null || fu.IsEscort())
			{
				continue;
			}
			pilots.Add(fu.fighter_.pilot_);
		}
		for (int i = 0; i < pilots.Count; i ++)
		{
			// Pilots are centered on x, 8 pixels apart, so three pilots sit at x-8, x and x+8.
			int gx = x - ((pilots.Count - 1) * 8 / 2) + i * 8;
			int gy = dy - 2;
			apdat_.DrawHuman(g, gx, gy, 24, 0, pilots[i], 0, 0, -1);
		}
		g.PushMatrix(bririlin.unity.ui.Matrix.Scale(0.67f,0.67f,0,0));
		int rc = apdat_.GetRetryCost();
		if (useFrame == -1)
		{
			apdat_.resCom_.DrawSeb(g, dx - 12, dy - 1, 145, 0);
			
			// The cost number uses one image set when the player's medals cover the cost and
			// another when they do not.
			apdat_.DrawNumImage(g, apdat_.GetMedal() >= rc ? 38 : 41, rc, dx + 1, dy - 1 + 3, 0);
		}
		else
		{
			// In the animation state, icon i starts 2 frames after icon i-1 (j = useFrame - 2i +
			// 1) and lives 16 frames, rising up to 50 pixels. Its alpha comes from Graph.Easing,
			// and the render mode is pushed only when it is not fully opaque.
			for (int i = 0; i < rc; i ++)
			{
				int j = useFrame - i * 2 + 1;
				int fn = 16;
				if (0 <= j && j < fn)
				{
					int transp = Graph.Easing(255, 0, 3, j - (fn - 3));
					if (transp != 255)
					{
						g.PushRenderMode(1, transp, 255 - transp);
					}
					apdat_.resCom_.DrawSeb(g, dx - 12, dy - 1 - Util.Easing2(0, 50, fn, j, 80), 145, 0);
					if (transp != 255)
					{
						g.PopRenderMode();
					}
				}
			}
		}
		g.PopMatrix();
		if (tc)
		{
			g.PopBlendMode();
		}
		if (useFrame == -1)
		{
			apdat_.DrawFukidashi(g, x, dy - 18 - loopCounter_ / 4 % 2, AppData.FUKIDASHI_CONTINUE, 0);
		}
		
		int tx = 20;
		if (useFrame == -1)
		{
			// The 40x40 touch area around the button is registered only in the idle state.
			surface.GameView.AddTouch(g, 3, dx - tx, dy - tx, tx * 2, tx * 2, 1507328, TouchOption.Create(4).Keys(33554432));
		}
		
		// The medal and point display is drawn at offset 54, or at 0 when the battle form's state
		// is 5, with the origin reset to 0,0.
		int coorder = 54;
		if (apdat_.frmBattle_.state_ == 5)
		{
			coorder = 0;
		}
		g.PushOrigin(0, 0);
		apdat_.DrawMedalPoint(g, coorder, true, false);
		g.PopOrigin();
	}

	/** @brief リストから指定番号の飛行機を取得 */
	public Airplane GetPlane(int listId)
	{
		// List ids encode the location: below 100 is the hangar, below 200
		// is salvage, and higher ids are storage, offset by each range's start.
		if (type_ == TYPE_ARENA_AIRPLANE_INFO)
		{
			// For arena airplane info, listId indexes the characters in ary1_ instead.
			return ((Character)ary1_.ElementAt(listId)).plane_;
		}
		Airplane plane = null;
		// -1 means no airplane and returns null.
		if (listId != -1)
		{
			if (listId < 100)
			{
				plane = (Airplane)apdat_.airplanes_.ElementAt(listId);
			}
			else if (listId < 200)
			{
				plane = (Airplane)apdat_.salvageAirplanes_.ElementAt(listId - 100);
			}
			else
			{
				plane = (Airplane)apdat_.trunkAirplanes_.ElementAt(listId - 200);
			}
		}
		return plane;
	}

	/** @brief 飛行機の所在番号を取得 */
	public int GetPlaneListId(Airplane plane)
	{
		// Inverse of GetPlane: the hangar, salvage and trunk are searched in that order, so a
		// plane at salvage index 3 gives 103 and one found nowhere gives -1.
		int sn = apdat_.airplanes_.IndexOf(plane);
		if (sn != -1)
		{
			return sn;
		}
		sn = apdat_.salvageAirplanes_.IndexOf(plane);
		if (sn != -1)
		{
			return 100 + sn;
		}
		sn = apdat_.trunkAirplanes_.IndexOf(plane);
		if (sn != -1)
		{
			return 200+ sn;
		}
		return -1;
	}

	/** @brief 格納庫から飛行機をトランクに送る */
	public bool  TrunkSalePale(Airplane plane)
	{
		if (airplane_ != null)
		{
			// The current airplane_ is registered before the list changes.
			airplane_.Regist();
		}
		// The plane is added to the trunk first, then removed from the hangar.
		apdat_.trunkAirplanes_.Add(plane);
		apdat_.RemoveAirplane(plane);
		apdat_.frmGame_.ResetOffscreen();
		apdat_.ExecEvent(592, plane.name_);
		// list1_ holds hangar indices. Those above the removed one shift down by one, then its own
		// entry is dropped and page_ is clamped. Example: {4,2,7} with page_ 0 becomes {4,2,6},
		// then {2,6}.
		for (int i = 0; i < list1_.Length; i ++)
		{
			if (list1_[page_] < list1_[i])
			{
				list1_[i] --;
			}
		}
		list1_ = Util.ArrayRemove(list1_, page_);
		page_ = AppData.ClampMax(page_, list1_.Length - 1);

		// Saves and returns true only once the hangar is within its maximum; otherwise it returns
		// false without saving.
		if (apdat_.airplanes_.Size() <= apdat_.GetAirplaneMax())
		{
			apdat_.AutoSave();
			return true;
		}
		return false;
	}

	/** @brief 選択を反転させる */
	public void  SwitchTrunkSelect(int select)
	{
		selectList_[select] = !selectList_[select];
		if (selectList_[select])
		{
			// When a selection would overflow the destination (the trunk when pushing, the hangar
			// when popping), counting all current selections, its index is appended to ary3_.
			if (type_ == TYPE_TRUNK_PUSH_LIST || type_ == TYPE_TRUNK_PUSH_SELECT)
			{
				int sum = 0;
				for (int i = 0; i < selectList_.Length; i ++)
				{
					if (selectList_[i])
					{
						sum ++;
					}
				}
				if (apdat_.trunkAirplanes_.Size() + sum > apdat_.GetTrunkMax())
				{
					ary3_.Add(select);
				}
			}
			if (type_ == TYPE_TRUNK_POP_LIST || type_ == TYPE_TRUNK_POP_SELECT)
			{
				int sum = 0;
				for (int i = 0; i < selectList_.Length; i ++)
				{
					if (selectList_[i])
					{
						sum ++;
					}
				}
				if (apdat_.airplanes_.Size() + sum > apdat_.GetAirplaneMax())
				{
					ary3_.Add(select);
				}
			}
		}
		else
		{
			// Deselecting removes the most recent ary3_ entry for that index.
			bool r = false;
			for (int i = ary3_.Size() - 1; i >= 0; i --)
			{
				int n = (int)ary3_.ElementAt(i);
				if (n == select)
				{
					r = true;
					ary3_.RemoveElementAt(i);
					break;
				}
			}
			if (!r && ary3_.Size() > 0)
			{
				ary3_.Remove(ary3_.Size() - 1);
			}
		}
	}
	
	/** @brief バックキーの挙動を制御 */
	public override bool  ProcessBackKey()
	{
		return true;
	}


	/** @brief ガチャアイテム生成のサンプルを作成 */
	public void  MakeLotterySample()
	{
		lotSampleList_.Clear();
		for (int i = 0; i < 1000; i ++)
		{
			// With a stop request the loop ends once it holds 8 samples, or 3 after 100
			// tries; otherwise it runs all 1000 tries.
			if ((lotSampleList_.Count >= 8 || (i >= 100 && lotSampleList_.Count >= 3)) && thInterrupt_)
			{
				break;
			}
			try
			{
				// Each try randomly uses the guaranteed or normal mode of MakeLotteryItem.
				DataPack pack = MakeLotteryItem(Util.Random(2) == 0, true);
				int id = 0;
				if (pack.type_ == 2)
				{
					AirplaneData ad = pack.GetPlaneData(true);
					id = ad.id_;
				}
				else if (pack.type_ == 0)
				{
					PartsData ad = pack.GetPartsData(true);
					// Parts ids are offset by 1000 to keep them apart from airplane ids in the
					// key.
					id = 1000 + ad.id_;
				}
				else if (pack.type_ == 10)
				{
					ItemData ad = pack.GetItemData(true);
					id = ad.id_;
				}
				// 既に存在する戦力はスキップ
				if (lotSampleList_.ContainsKey(id))
				{
					continue;
				}
				lotSampleList_.Add(id, pack);
			}
			catch (Exception)
			{
			}
		}
	}
}
}
