namespace bririlin.unity.ui
{
	/// <summary>A run of seb layers drawn at one depth (Seb.GetDepthInfo).</summary>
	public class DepthInfo
	{
		public int depth;
		/// <summary>First layer of the run.</summary>
		public int start;
		internal int count_ = 1;

		public DepthInfo(int depth, int start)
		{
			this.depth = depth;
			this.start = start;
		}

		/// <summary>Last layer of the run.</summary>
		public int GetLast()
		{
			return start + count_ - 1;
		}
	}
}
