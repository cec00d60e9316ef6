namespace game
{
	/// <summary>
	/// Steps of taking a creature's photo in battle (BattleForm.photoMode_): sighting the target,
	/// waiting for the shutter key, then the shot sliding out.
	/// </summary>
	public class FaceView
	{
		public const int PHOTOMODE_SULF = 0;
		public const int PHOTOMODE_STAFF = 1;
		public const int PHOTOMODE_SKETCH = 2;
	}
}
