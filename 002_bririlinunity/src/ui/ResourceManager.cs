using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The images, sprite sheets and sounds of one resource record: a jar (zip) archive, from
	/// RecordStore or from a named resource archive. For each kind the archive has an info file
	/// (img.inf, seb.inf, snd.inf, or the name given to the constructor) listing one file a line
	/// ("-" or an empty line leaves the slot empty; a sound line may end in ",LOOP", -1 looping).
	/// A kind whose name bit is set (SetRecordNameBits) is instead read from numbered files,
	/// img/0.png, img/1.png, seb/0.seb, snd/0.snd ..., up to the first missing number.
	/// A listed image that is missing or unreadable becomes a blank placeholder, a listed sheet an
	/// empty one.
	/// </summary>
	public class ResourceManager
	{
		/// <summary>Kinds, as bits of the load mode and of the record name bits.</summary>
		public const int KIND_IMAGE = 1;
		public const int KIND_SEB = 2;
		public const int KIND_SOUND = 4;

		private static readonly string[] KIND_NAMES = { "img", "seb", "snd" };
		private static readonly string[] KIND_EXTENSIONS = { ".png", ".seb", ".snd" };

		/// <summary>Every live manager, so the application can release them all.</summary>
		public static List<ResourceManager> All { get; } = new List<ResourceManager>();

		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public SoundBase[] sound = new SoundBase[0];

		/// <summary>Info file names by kind (image, seb, sound; the others name kinds this build has no data for).</summary>
		private string[] infoNames_;
		private int recordNameBits_;
		/// <summary>The archive of the last load and its kinds, kept for LoadJarImages.</summary>
		private byte[] archive_;
		private string archiveName_;

		public ResourceManager(string imgInfo)
			: this(imgInfo, null, null, null, null, null, null)
		{
		}

		public ResourceManager(string imgInfo, string sebInfo)
			: this(imgInfo, sebInfo, null, null, null, null, null)
		{
		}

		public ResourceManager(string imgInfo, string sebInfo, string soundInfo, string textInfo, string dataInfo, string meshInfo, string motionInfo)
		{
			infoNames_ = new string[] { imgInfo, sebInfo, soundInfo };
			// Without an info file name a kind is read from numbered files.
			for (int i = 0; i < infoNames_.Length; i++)
			{
				if (infoNames_[i] == null)
				{
					recordNameBits_ |= 1 << i;
				}
			}
			All.Add(this);
		}

		/// <summary>Sets which kinds are read from numbered files (bit set) rather than from their info file.</summary>
		public ResourceManager SetRecordNameBits(int bits)
		{
			recordNameBits_ = bits;
			return this;
		}

		/// <summary>Loads the kinds in mode (KIND_* bits) from a record's archive bytes.</summary>
		public void Load(byte[] data, int mode)
		{
			archive_ = data;
			archiveName_ = null;
			JarInflater jar = data != null ? new JarInflater(data) : null;
			try
			{
				Load(jar, mode);
			}
			finally
			{
				if (jar != null) jar.Close();
			}
		}

		/// <summary>Loads the kinds in mode from the resource archive of that name.</summary>
		public void Load(string name, int mode)
		{
			archive_ = null;
			archiveName_ = name;
			JarInflater jar = OpenNamed(name);
			try
			{
				Load(jar, mode);
			}
			finally
			{
				if (jar != null) jar.Close();
			}
		}

		/// <summary>Starts loading a record; the load is done at once.</summary>
		public void LoadStart(byte[] data, int mode)
		{
			Load(data, mode);
		}

		private static JarInflater OpenNamed(string name)
		{
			try
			{
				return new JarInflater(name);
			}
			catch (IllegalFileException)
			{
				// A missing archive leaves every listed slot empty.
				return null;
			}
		}

		private void Load(JarInflater jar, int mode)
		{
			if ((mode & KIND_IMAGE) != 0)
			{
				LoadImages(jar);
			}
			if ((mode & KIND_SEB) != 0)
			{
				List<string> names = Names(jar, 1);
				seb = new Seb[names.Count];
				for (int i = 0; i < names.Count; i++)
				{
					// A listed sheet that is missing is an empty one.
					if (names[i] != null)
					{
						seb[i] = new Seb(this, jar.GetData(names[i]));
					}
				}
			}
			if ((mode & KIND_SOUND) != 0)
			{
				List<string> names = Names(jar, 2);
				sound = new SoundBase[names.Count];
				for (int i = 0; i < names.Count; i++)
				{
					if (names[i] == null)
					{
						continue;
					}
					// "name,loop" in an info file; numbered sounds play once.
					string[] parts = names[i].Split(',');
					int loop = parts.Length > 1 ? int.Parse(parts[1].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture) : 1;
					sound[i] = new SoundBase(loop);
				}
			}
		}

		private void LoadImages(JarInflater jar)
		{
			List<string> names = Names(jar, 0);
			Image[] images = new Image[names.Count];
			for (int i = 0; i < names.Count; i++)
			{
				if (names[i] != null)
				{
					images[i] = Image.Load(jar != null ? jar.GetData(names[i]) : null, Image.Format.Default, Image.Filter.Default,
						names[i], Image.PLACEHOLDER_SIZE, Image.PLACEHOLDER_SIZE);
				}
			}
			img = images;
		}

		/// <summary>File names of a kind: from its info file, or numbered files up to the first missing one.</summary>
		private List<string> Names(JarInflater jar, int kind)
		{
			List<string> names = new List<string>();
			if (jar == null)
			{
				return names;
			}
			if ((recordNameBits_ & (1 << kind)) != 0)
			{
				for (int n = 0; ; n++)
				{
					string name = KIND_NAMES[kind] + "/" + n + KIND_EXTENSIONS[kind];
					if (!jar.Exist(name))
					{
						break;
					}
					names.Add(name);
				}
				return names;
			}
			string info = infoNames_[kind] != null ? infoNames_[kind] : KIND_NAMES[kind] + ".inf";
			byte[] data = jar.GetData(info);
			if (data == null)
			{
				return names;
			}
			foreach (string raw in Encoding.UTF8.GetString(data).Replace("\r", "").Split('\n'))
			{
				string line = raw.Trim();
				names.Add(line.Length == 0 || line == "-" ? null : line);
			}
			// A final line break does not make a slot.
			while (names.Count > 0 && names[names.Count - 1] == null)
			{
				names.RemoveAt(names.Count - 1);
			}
			return names;
		}

		/// <summary>Disposes the images, so memory is freed while they are not needed.</summary>
		public void DisposeJarImages()
		{
			foreach (Image image in img)
			{
				if (image != null)
				{
					image.Dispose();
				}
			}
			img = new Image[0];
		}

		/// <summary>Loads the images again from the archive of the last load.</summary>
		public void LoadJarImages()
		{
			JarInflater jar = archive_ != null ? new JarInflater(archive_) : (archiveName_ != null ? OpenNamed(archiveName_) : null);
			try
			{
				DisposeJarImages();
				LoadImages(jar);
			}
			finally
			{
				if (jar != null) jar.Close();
			}
		}

		public void UseAllImages()
		{
			foreach (Image image in img)
			{
				if (image != null) image.Use();
			}
		}

		public void UnuseAllImages()
		{
			foreach (Image image in img)
			{
				if (image != null) image.Unuse();
			}
		}

		//--------------------
		// Drawing
		//--------------------
		/// <summary>Draws seb number index: a layer (-1 all) of a frame (-1 the animation frame).</summary>
		public void DrawSeb(Graphics g, float x, float y, int index)
		{
			DrawSeb(g, x, y, index, -1, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame)
		{
			DrawSeb(g, x, y, index, frame, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int layer)
		{
			Seb s = GetSeb(index);
			if (s != null)
			{
				s.DrawFrame(g, x, y, img, frame, layer);
			}
		}

		/// <summary>Draws frame 0 of seb number index placed by the anchor.</summary>
		public void DrawSebAnchor(Graphics g, float x, float y, int index, int anchor)
		{
			DrawSebAnchor(g, x, y, index, 0, anchor, -1);
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int index, int frame, int anchor)
		{
			DrawSebAnchor(g, x, y, index, frame, anchor, -1);
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int index, int frame, int anchor, int layer)
		{
			Seb s = GetSeb(index);
			if (s != null)
			{
				s.DrawAnchor(g, x, y, img, frame, anchor, layer);
			}
		}

		private Seb GetSeb(int index)
		{
			return (index >= 0 && index < seb.Length) ? seb[index] : null;
		}

		public void Dispose()
		{
			Dispose(false);
		}

		/// <summary>Frees everything loaded; a reusable manager stays listed in All to be loaded again.</summary>
		public void Dispose(bool reusable)
		{
			DisposeJarImages();
			seb = new Seb[0];
			foreach (SoundBase s in sound)
			{
				if (s != null)
				{
					SoundPlayer.GetInstance().Stop(s);
				}
			}
			sound = new SoundBase[0];
			archive_ = null;
			archiveName_ = null;
			if (!reusable)
			{
				All.Remove(this);
			}
		}
	}
}
