using System.Collections.Generic;
using System.Text.Json.Nodes;
using bririlin.unity.system.lineup.ui;

namespace system.lineup
{
	/// <summary>
	/// The maker's other games the server recommends (lineup {} -> {lineups: [{gameId, explain}]}),
	/// read once; none while the server cannot be reached.
	/// </summary>
	public class MyLineup
	{
		private static MyLineup instance_;

		private LineupData[] lineups_;

		public static MyLineup GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyLineup();
			}
			return instance_;
		}

		public LineupData[] GetLineups()
		{
			if (lineups_ == null)
			{
				try
				{
					JsonArray array = global::system.KairoService.Send("lineup", new JsonObject())["lineups"] as JsonArray;
					List<LineupData> list = new List<LineupData>();
					for (int i = 0; array != null && i < array.Count; i++)
					{
						list.Add(LineupData.FromJson((JsonObject)array[i]));
					}
					lineups_ = list.ToArray();
				}
				catch (System.IO.IOException)
				{
					return new LineupData[0];
				}
			}
			return lineups_;
		}
	}
}
