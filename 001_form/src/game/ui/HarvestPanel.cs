/*
 * Shows a small bottom-right panel with one cell for each idle harvester floor in the hangar, and
 * keeps their animations and effects running. Create collects the floors and lays them out in a
 * grid, Update advances the floors, their room objects and the effects they spawn, and Draw paints
 * the frame, the cells and then the objects and effects on top. Dispose sets the count to zero,
 * and Update and Draw return at once when it is zero.
 */
using System;
using System.Collections.Generic;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;
using main;
using game.room;
using surface;

namespace game.ui
{
	/// <summary>
	/// 収穫機の情報パネル
	/// </summary>
	public class HarvestPanel : IDisposable
	{
		static AppData apdat_;
		/// <summary>
		/// Grid of floors; Update and Draw treat the outer index as the row and the inner index as
		/// the column, and cells without a floor stay null.
		/// </summary>
		HangarFloor[][] harvests_;
		/// <summary>
		/// Per cell, the x and y anchor where the floor was drawn; the first loop of Draw writes it
		/// and the second loop reads it.
		/// </summary>
		int[][][] harvestPositions_;
		int totalNum_;
		int frame_;
		/// <summary>
		/// Each entry pairs the cell {xi, yi} that spawned an effect with that effect's data.
		/// </summary>
		List<int[][]> effects_ = new List<int[][]>();

		HarvestPanel()
		{
			apdat_ = AppData.GetInstance();
		}

		public static HarvestPanel Create()
		{
			HarvestPanel obj = new HarvestPanel();
			List<HangarFloor> harvests = new List<HangarFloor>();

			for(int yi = 0; yi < apdat_.hangar_.floors_.Length; yi++)
			{
				for(int xi = 0; xi < apdat_.hangar_.floors_[yi].Length; xi++)
				{
					HangarFloor room = apdat_.hangar_.floors_[yi][xi];
					// Only non-null floors with state 0 and model 6 or 7 are shown.
					if(room == null || room.state_ != 0) continue;
					if(room.modelId_ == 6 || room.modelId_ == 7)
					{
						harvests.Add(room);
					}
				}
			}
			obj.totalNum_ = harvests.Count;
			// The outer array gets 1 or 2 entries and the inner array gets enough entries to hold
			// every floor, with at least 1 each. With 0 floors the grid is a single null cell.
			int widthNum = AppData.Clamp(harvests.Count, 1, 2);
			int heightNum = AppData.ClampMin((harvests.Count + widthNum - 1) / widthNum, 1);
			obj.harvests_ = new HangarFloor[widthNum][];
			obj.harvestPositions_ = new int[widthNum][][];
			for(int yi = 0; yi < widthNum; yi++)
			{
				obj.harvests_[yi] = new HangarFloor[heightNum];
				obj.harvestPositions_[yi] = new int[heightNum][];
				for(int xi = 0; xi < obj.harvestPositions_[yi].Length; xi++)
				{
					obj.harvestPositions_[yi][xi] = new int[2];
				}
			}
			// Fills from the last grid slot backwards so any empty slot comes first. With 3 floors
			// (2 by 2): ii 0 puts floor 2 at [1][1], ii 1 puts floor 1 at [0][1], ii 2 puts floor
			// 0 at [1][0], and [0][0] stays null.
			for(int ii = 0; ii < harvests.Count; ii++)
			{
				int invIi = harvests.Count - 1 - ii;
				int yi = heightNum - 1 - (ii / widthNum);
				int xi = widthNum - 1 - (ii % widthNum);
				obj.harvests_[xi][yi] = harvests[invIi];
			}
			return obj;
		}

		public void Dispose()
		{
			for(int yi = 0; yi < harvests_.Length; yi++)
			{
				for(int xi = 0; xi < harvests_[yi].Length; xi++)
				{
					harvests_[yi][xi] = null;
				}
			}
			harvests_ = null;
			// the menu that popped itself (戻る) still runs its update to the end of that frame
			totalNum_ = 0;
		}

		public void Update()
		{
			if(totalNum_ <= 0) return;
			for(int yi = 0; yi < harvests_.Length; yi++)
			{
				for(int xi = 0; xi < harvests_[yi].Length; xi++)
				{
					if(harvests_[yi][xi] == null) continue;
					// The effect list length before the floor updates; any entries added during
					// that call were spawned by this floor and are tagged with its cell.
					int size = apdat_.effect_.Size();
					harvests_[yi][xi].Update();
					for(int ii = size; ii < apdat_.effect_.Size(); ii++)
					{
						effects_.Add(new int[][]{new int[]{xi, yi}, (int[])apdat_.effect_.ElementAt(ii)});
					}
				}
			}
			for(int yi = 0; yi < harvests_.Length; yi++)
			{
				for(int xi = 0; xi < harvests_[yi].Length; xi++)
				{
					RoomObject obj = GetHarvest(xi, yi);
					if(obj != null) obj.Update();
				}
			}
			// Runs backwards so RemoveAt does not skip the next entry. An effect is dropped once
			// the shared effect list no longer contains it.
			for(int ii = effects_.Count - 1; ii >= 0; ii--)
			{
				apdat_.UpdateEffect(effects_[ii][1]);
				if(!apdat_.effect_.Contains(effects_[ii][1]))
				{
					effects_.RemoveAt(ii);
				}
			}
			frame_++;
		}

		public void Draw(Graphics g, int right, int bottom)
		{
			if(totalNum_ <= 0) return;
			// The cell-width divisor is at least 4, so cells keep the narrow width even with one
			// or two columns. With 4: (149 - 3 - 4) / 4 = 35, and height works out to 36 from
			// GetHeight.
			int widthNum = AppData.ClampMin(harvests_[0].Length, 4);
			int width = (GetWidth() - (widthNum - 1) - 4) / widthNum;
			int height = (GetHeight() - (harvests_.Length - 1) - 4) / harvests_.Length;
			// Anchors the panel at the given bottom-right corner and sizes it to the cells in use.
			// For 2 columns and 2 rows it is 75 wide and 77 tall.
			int left = right - (harvests_[0].Length * width + (harvests_[0].Length - 1) + 4);
			int top = bottom - (harvests_.Length * height + (harvests_.Length - 1) + 4);
			surface.GameView view = surface.GameView.GetInstance();

			// Draws the 2-pixel outer frame from sprite set 112: sides 0 to 3, corners 4 to 7.
			apdat_.DrawSebRepeat(g, apdat_.resGame_, left, top + 2, 112, 0, -1, bottom - 2 - (top + 2));
			apdat_.DrawSebRepeat(g, apdat_.resGame_, right - 2, top + 2, 112, 1, -1, bottom - 2 - (top + 2));
			apdat_.DrawSebRepeat(g, apdat_.resGame_, left + 2, top, 112, 2, right - 2 - (left + 2));
			apdat_.DrawSebRepeat(g, apdat_.resGame_, left + 2, bottom - 2, 112, 3, right - 2 - (left + 2));
			apdat_.resGame_.DrawSeb(g, left, top, 112, 4);
			apdat_.resGame_.DrawSeb(g, right - 2, top, 112, 5);
			apdat_.resGame_.DrawSeb(g, left, bottom - 2, 112, 6);
			apdat_.resGame_.DrawSeb(g, right - 2, bottom - 2, 112, 7);
			left += 2;
			top += 2;
			right -= 2;
			bottom -= 2;
			g.SetColor(175, 204, 114);
			g.FillRect(left, top, right - left, bottom - top);

			for(int yi = 0; yi < harvests_.Length; yi++)
			{
				for(int xi = 0; xi < harvests_[yi].Length; xi++)
				{
					int tmpLeft = left + xi * (width + 1);
					int tmpTop = top + yi * (height + 1);
					HangarFloor floor = harvests_[yi][xi];
					// Each cell's touch id joins the cell coordinates into one value, so every
					// cell is a separate touch target.
					int touchId = 983040 | BitUtil.Join((byte)xi, (byte)yi);
					bool overedState = view.CheckTouch(44, touchId);
					int innerWidth = width;
					int innerHeight = height;
					apdat_.DrawSebRepeat(g, apdat_.resGame_, tmpLeft, tmpTop + 1, 112, 10, -1, innerHeight - 2);
					apdat_.DrawSebRepeat(g, apdat_.resGame_, tmpLeft + innerWidth - 1, tmpTop + 1, 112, 11, -1, innerHeight - 2);
					apdat_.DrawSebRepeat(g, apdat_.resGame_, tmpLeft + 1, tmpTop, 112, 12, innerWidth - 2);
					apdat_.DrawSebRepeat(g, apdat_.resGame_, tmpLeft + 1, tmpTop + innerHeight - 1, 112, 13, innerWidth - 2);
					apdat_.resGame_.DrawSeb(g, tmpLeft, tmpTop, 112, 14);
					apdat_.resGame_.DrawSeb(g, tmpLeft + innerWidth - 1, tmpTop, 112, 15);
					apdat_.resGame_.DrawSeb(g, tmpLeft, tmpTop + innerHeight - 1, 112, 16);
					apdat_.resGame_.DrawSeb(g, tmpLeft + innerWidth - 1, tmpTop + innerHeight - 1, 112, 17);
					tmpLeft += 1;
					tmpTop += 1;
					innerWidth -= 2;
					innerHeight -= 2;
					g.SetColor(45, 71, 18); g.FillRect(tmpLeft, tmpTop, innerWidth, innerHeight);
					if(floor != null)
					{
						int renderX = tmpLeft + innerWidth / 2;
						// The floor sprite is anchored 13 pixels below the cell's bottom, and the
						// clip cuts it to the cell.
						int renderY = tmpTop + innerHeight + 13;
						harvestPositions_[yi][xi][0] = renderX;
						harvestPositions_[yi][xi][1] = renderY;
						g.SetImageClip(tmpLeft, tmpTop, innerWidth, innerHeight);
						apdat_.resHangar_.DrawSeb(g, renderX, renderY, floor.GetData().seb_, 0);
						g.ClearImageClip();
					}
					// The touch area covers the cell plus its 1-pixel border on each side.
					surface.GameView.AddTouch(g, 44, left + xi * (width + 1) - 1, top + yi * (height + 1) - 1, width + 2, height + 2, touchId, bririlin.unity.surface.TouchOption.Create().Keys(67108864));
				}
			}
			// Objects and effects are drawn in a second pass, unclipped, so later cell backgrounds
			// cannot paint over anything that spills out of a cell.
			for(int yi = 0; yi < harvests_.Length; yi++)
			{
				for(int xi = 0; xi < harvests_[yi].Length; xi++)
				{
					int curIndex = harvestPositions_[yi][xi][0];
					int stIndex = harvestPositions_[yi][xi][1];
					HangarFloor floor = harvests_[yi][xi];
					if(floor == null) continue;
					int touchId = 983040 | BitUtil.Join((byte)xi, (byte)yi);
					bool overedState = view.CheckTouch(44, touchId);
					int roomId = floor.modelId_ == 6 ? 11 : 12;
					RoomObject obj = apdat_.hangar_.SearchRoomObject(roomId, floor);
					if(obj != null)
					{
						int[] floorPosition = floor.GetRenderPosition();
						if(overedState) g.PushBlendMode(Graphics.BM_ADD, 255, 255, 255, 128);
						// Places the object at the cell anchor, offset by its position relative to
						// the floor's render position; the height difference is subtracted from y.
						// A hovered cell is drawn with additive blending at alpha 128.
						apdat_.resHangar_.DrawSeb(g, curIndex + (obj.x_ - floorPosition[0]), stIndex + (obj.y_ - floorPosition[1]) - (obj.h_ - floorPosition[2]), obj.seb_, obj.frame_);
						if(overedState) g.PopBlendMode();
						int[] fukidashi = obj.GetFukidashiInfo(overedState);
						if(fukidashi != null) apdat_.DrawFukidashi(g, curIndex + (fukidashi[1] - floorPosition[0]), stIndex + (fukidashi[2] - floorPosition[1]) - (fukidashi[3] - floorPosition[2]), fukidashi[0], fukidashi[4]);
					}
					for(int ii = 0; ii < effects_.Count; ii++)
					{
						if(xi != effects_[ii][0][0] || yi != effects_[ii][0][1]) continue;
						int[] pos = harvestPositions_[yi][xi];
						int[] floorPosition = harvests_[yi][xi].GetRenderPosition();
						// Draws the effects this cell spawned, at an offset taken from the floor's
						// render position and the cell's stored anchor.
						apdat_.DrawEffect(g, floorPosition[0] - pos[0], floorPosition[1] - floorPosition[2] - pos[1], effects_[ii][1]);
					}
				}
			}
		}

		public int GetWidth()
		{
			return 149;
		}

		public int GetHeight()
		{
			if(totalNum_ <= 0) return 0;
			// 36 pixels per row, 1 pixel between rows, and 4 for the outer frame. Two rows give
			// 77.
			return 36 * harvests_.Length + (harvests_.Length - 1) + 4;
		}

		public RoomObject GetHarvest(int xi, int yi)
		{
			HangarFloor floor = harvests_[yi][xi];
			if(floor == null) return null;
			// Model 6 maps to room object id 11, and any other shown model (7) maps to 12.
			int roomId = floor.modelId_ == 6 ? 11 : 12;
			return apdat_.hangar_.SearchRoomObject(roomId, floor);
		}
	}
}
