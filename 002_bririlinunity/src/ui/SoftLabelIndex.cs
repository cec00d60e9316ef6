namespace bririlin.unity.ui
{
	/// <summary>
	/// Index of a soft label on the canvas (Canvas.GetSoftLabel).
	/// </summary>
	public enum SoftLabelIndex
	{
		LEFT = 0,
		RIGHT = 1
	}
}
