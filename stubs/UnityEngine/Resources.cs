// Stand-in for the Unity engine: Resources.Load and TextAsset. A path names a file under
// Application.dataPath/Resources/ without its extension; images load as Texture2D, other
// files as TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}
	}

	public static class Resources
	{
		private static readonly string[] IMAGE_EXTENSIONS = { ".png" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != name)
				{
					continue;
				}
				bool image = Array.IndexOf(IMAGE_EXTENSIONS, Path.GetExtension(file).ToLowerInvariant()) >= 0;
				// Only .png counts as an image here, so a .jpg or other picture loads as a
				// TextAsset or not at all, while Unity imports those as textures too.
				if (image && type.IsAssignableFrom(typeof(Texture2D)))
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.name = name;
					if (tex.LoadImage(File.ReadAllBytes(file)))
					{
						return tex;
					}
				}
				else if (!image && type.IsAssignableFrom(typeof(TextAsset)))
				{
					return new TextAsset(name, File.ReadAllBytes(file));
				}
			}
			return null;
		}
	}
}
