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
			// the medal shop's pictures, from the store's own file (as its forms load it)
			this.resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			this.resBilling_.Load(bririlin.unity.io.Storage.Read(3, false, "billing.dat"), 3);
		}

		private static ResourceManager LoadResource(string name, int kinds)
		{
			ResourceManager res = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			res.Load(name, kinds);
			return res;
		}
	}
}
