// Stand-in for the Unity engine's renderer: nothing is rasterised; each draw of a frame is kept
// as one text line ("text X,Y TEXT", "image NAME X,Y,W,H", ...). The host calls Next() when a
// frame ends and prints Last. It also holds the text the host types for an open text-entry panel.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Frame
	{
		private static List<string> current_ = new List<string>();
		private static List<string> last_ = new List<string>();
		private static readonly Queue<string> typed_ = new Queue<string>();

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

		/// <summary>
		/// Host: text typed for the text-entry panel, taken in order by TakeTyped.
		/// </summary>
		public static void Type(string text)
		{
			typed_.Enqueue(text);
		}

		/// <summary>
		/// The next typed text, or null when none waits.
		/// </summary>
		public static string TakeTyped()
		{
			return typed_.Count > 0 ? typed_.Dequeue() : null;
		}
	}
}
