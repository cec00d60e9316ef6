using bririlin.unity.ui;

namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// Loads the screens' images and sprite sheets and the sounds at boot, each from its
		/// archive (Resources/NAME.bytes), so the forms find them loaded; ReadyResource swaps the
		/// images of the town and the adventure sets later.
		/// </summary>
		public void LoadResources()
		{
			this.resGame_ = LoadResource("game", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resField_ = LoadResource("field", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resHangar_ = LoadResource("hangar", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resEffect_ = LoadResource("effect", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resBattle_ = LoadResource("battle", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resPub_ = LoadResource("pub", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resStage_ = LoadResource("stage", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resBody_ = LoadResource("body", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resRunway_ = LoadResource("runway", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resDeco_ = LoadResource("deco", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resMapChip_ = LoadResource("mapchip", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resResult_ = LoadResource("result", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resAirplane_ = LoadResource("airplane_seb", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resBullet_ = LoadResource("bullet", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			// no hit domains are given: each bullet takes the bounds of its first frame
			this.resBulletDomains_ = new int[this.resBullet_.seb.Length][][];
			for (int i = 0; i < this.resBulletDomains_.Length; i++)
			{
				this.resBulletDomains_[i] = new int[0][];
			}
			this.resParts_ = LoadResource("parts", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resConnect_ = LoadResource("connect", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resCreature_ = LoadResource("creature_seb", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resHead_ = LoadResource("head", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resCap_ = LoadResource("cap", ResourceManager.KIND_IMAGE | ResourceManager.KIND_SEB);
			this.resSound_ = LoadResource("sound", ResourceManager.KIND_SOUND);
			// the files of the airplanes' and creatures' images and shapes and of the stages'
			// images, a slot for each sprite sheet (16 colours an airplane); a slot that names
			// no file (null) has none to load
			int planes = this.resAirplane_.seb.Length;
			this.airplaneImageFiles_ = new string[planes][];
			this.airplaneImages_ = java.util.JTool.MakeArray<Image[][]>(new int[] { planes, 16 });
			this.airplaneShapeFiles_ = new string[planes];
			this.airplaneShape_ = new game.ShapeData[planes];
			int creatures = this.resCreature_.seb.Length;
			this.creatureImageFiles_ = new string[creatures];
			this.creatureImages_ = new Image[creatures];
			this.creatureShapeFiles_ = new string[creatures];
			this.creatureShape_ = new game.ShapeData[creatures];
			this.stageImageFiles_ = new string[this.resStage_.seb.Length];
		}

		private static ResourceManager LoadResource(string name, int kinds)
		{
			ResourceManager res = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			res.Load(name, kinds);
			return res;
		}
	}
}
