// Stand-in for the Unity engine's renderer: nothing is rasterised; each draw of a frame is kept
// as one text line ("text X,Y TEXT", "image NAME X,Y,W,H", ...). The host calls Next() when a
// frame ends and prints Last.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Frame
	{
		private static List<string> current_ = new List<string>();
		private static List<string> last_ = new List<string>();

		/// <summary>
		/// The lines drawn in the last finished frame.
		/// </summary>
		public static IReadOnlyList<string> Last
		{
			get { return last_; }
		}

		public static void Add(string line)
		{
			current_.Add(line);
		}

		/// <summary>
		/// Ends the frame: its lines become Last and a new empty list starts.
		/// </summary>
		public static void Next()
		{
			last_ = current_;
			current_ = new List<string>();
		}
	}
}
