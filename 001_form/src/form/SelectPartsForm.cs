namespace form
{
	/// <summary>
	/// Frame borders of the parts and items shown for selection, one for each rarity (rare_).
	/// </summary>
	public class SelectPartsForm
	{
		public const int BORDER_RED = 1;
		public const int BORDER_GOLD = 2;
		public const int BORDER_PRISM = 3;
	}
}
