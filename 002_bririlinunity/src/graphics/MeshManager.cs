namespace bririlin.unity.graphics
{
	/// <summary>
	/// The mesh batches of a Graphics. It keeps the depth (z) that the next draws are given when
	/// the depth buffer is used; nothing is rasterised here, so the depth only orders nothing.
	/// </summary>
	public class MeshManager
	{
		private int depth_;

		/// <summary>Sets the depth of the following draws.</summary>
		public void SetDepth(int depth)
		{
			depth_ = depth;
		}

		/// <summary>Back to depth 0, at the start of a draw pass.</summary>
		internal void Reset()
		{
			depth_ = 0;
		}
	}
}
