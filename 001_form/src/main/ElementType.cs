namespace main
{
	/// <summary>
	/// Kind of a packed element (AppData.UnpackElementsInfo result [0]).
	/// </summary>
	public enum ElementType
	{
		Item = 0,
		Parts = 1,
		Airplane = 2,
	}
}
