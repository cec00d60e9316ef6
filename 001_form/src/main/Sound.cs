namespace main
{
	/// <summary>
	/// Ids of sounds in resSound_ that ResultForm names: jingles (PlayJingle) and effects (PlaySe).
	/// </summary>
	public static class Sound
	{
		public enum JINGLE
		{
			WIN = 4,
			LOSE = 5,
		}

		public enum SE
		{
			LVUP = 24,
		}
	}
}
