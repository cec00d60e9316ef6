namespace bririlin.unity.graphics
{
	/// <summary>What a batch of draws is rendered with: an image, a shader and a render queue.</summary>
	public class Material
	{
		/// <summary>A shader, known by its name.</summary>
		public class Shader
		{
			public string name;

			public Shader(string name)
			{
				this.name = name;
			}
		}

		private bririlin.unity.ui.Image image_;
		private Shader shader_;

		public int RenderQueue { get; set; }

		public Material(bririlin.unity.ui.Image image, string shader, int renderQueue)
		{
			image_ = image;
			shader_ = new Shader(shader);
			RenderQueue = renderQueue;
		}

		public bririlin.unity.ui.Image GetImage()
		{
			return image_;
		}

		public Shader GetShader()
		{
			return shader_;
		}
	}
}
