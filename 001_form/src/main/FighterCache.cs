using data;
using game;

namespace main
{
	/// <summary>
	/// A fighter (or airplane) built once for one set of render parameters, kept by
	/// AppData.GetFighterCache while it is drawn every frame.
	/// </summary>
	public class FighterCache
	{
		public AirplaneData Data;
		public Airplane Airplane;
		public int CoordType;
		public int Color;
		public int Pattern;
		public Character Pilot;
		public int Scale;
		public bool Shadow;
		public int Dir;
		public bool RenderArms;
		// the plane's cockpit parts when the entry was made; another loadout needs a new entry
		public Parts[] Arms;
		public Fighter Fighter;
		// frame of the last use
		public int LastAccess;

		public FighterCache(AirplaneData data, Airplane plane, int coordType, int color, int pattern, Character pilot, int scale, bool shadow, int dir, bool renderArms)
		{
			Data = data;
			Airplane = plane;
			CoordType = coordType;
			Color = color;
			Pattern = pattern;
			Pilot = pilot;
			Scale = scale;
			Shadow = shadow;
			Dir = dir;
			RenderArms = renderArms;
			if (plane != null) {
				Arms = (Parts[])plane.parts_[Airplane.PARTS_COCKPIT].Clone();
			}
			LastAccess = bririlin.unity.ui.IApplication.GetCurrentApp().GetTotalFrames();
		}
	}
}
