using java.io;

namespace bririlin.unity.util {
	/// <summary>
	/// A save's typed arrays (sub-properties, ints, longs, strings, binaries) held as secure
	/// values. ToByteArray writes them and Load reads them back; a loaded array shorter than its
	/// defaults is lengthened with them, so data added by a newer version starts at its default.
	/// </summary>
	public class SecureProperty : PropertyBase
	{
		public SecureProperty[] pros;
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;

		// the defaults, by type (never changed)
		private SecureProperty[] defPros_;
		private int[] defInts_;
		private long[] defLngs_;
		private string[] defStrs_;
		private byte[][] defBins_;

		/// <summary>
		/// A property holding the given defaults (null: none of that type).
		/// </summary>
		public SecureProperty(SecureProperty[] pros, int[] ints, long[] lngs, string[] strs, byte[][] bins) {
			defPros_ = pros ?? new SecureProperty[0];
			defInts_ = ints ?? new int[0];
			defLngs_ = lngs ?? new long[0];
			defStrs_ = strs ?? new string[0];
			defBins_ = bins ?? new byte[0][];
			this.pros = new SecureProperty[0];
			this.ints = new SecureInt[0];
			this.lngs = new SecureLong[0];
			this.strs = new SecureString[0];
			this.bins = new byte[0][];
			Fill();
		}

		// a new property with the same defaults
		private SecureProperty NewDefault() {
			return new SecureProperty(defPros_, defInts_, defLngs_, defStrs_, defBins_);
		}

		private SecureProperty NewSub(int index) {
			if (index < defPros_.Length && defPros_[index] != null) {
				return defPros_[index].NewDefault();
			}
			return new SecureProperty(null, null, null, null, null);
		}

		/// <summary>
		/// Reads what ToByteArray wrote; null or empty data gives the defaults.
		/// </summary>
		public void Load(byte[] data) {
			pros = new SecureProperty[0];
			ints = new SecureInt[0];
			lngs = new SecureLong[0];
			strs = new SecureString[0];
			bins = new byte[0][];
			if (data != null && data.Length > 0) {
				ByteArrayInputStream bis = new ByteArrayInputStream(data);
				try {
					int count = StreamUtil.ReadInt(bis);
					pros = new SecureProperty[count];
					for (int i = 0; i < count; i++) {
						pros[i] = NewSub(i);
						pros[i].Load(StreamUtil.Read(bis, true));
					}
					ints = StreamUtil.ReadArray<SecureInt[]>(bis) ?? new SecureInt[0];
					lngs = StreamUtil.ReadArray<SecureLong[]>(bis) ?? new SecureLong[0];
					strs = StreamUtil.ReadArray<SecureString[]>(bis) ?? new SecureString[0];
					bins = StreamUtil.ReadArray<byte[][]>(bis) ?? new byte[0][];
				} finally {
					bis.Close();
				}
			}
			Fill();
		}

		/// <summary>
		/// Lengthens each array to its defaults' length with the default values, and replaces
		/// missing entries.
		/// </summary>
		private void Fill() {
			int n = pros.Length;
			pros = Grow(pros, defPros_.Length);
			for (int i = 0; i < pros.Length; i++) {
				if (i >= n || pros[i] == null) pros[i] = NewSub(i);
			}
			n = ints.Length;
			ints = Grow(ints, defInts_.Length);
			for (int i = n; i < ints.Length; i++) ints[i] = defInts_[i];
			n = lngs.Length;
			lngs = Grow(lngs, defLngs_.Length);
			for (int i = n; i < lngs.Length; i++) lngs[i] = defLngs_[i];
			n = strs.Length;
			strs = Grow(strs, defStrs_.Length);
			for (int i = 0; i < strs.Length; i++) {
				if (i >= n || strs[i] == null) strs[i] = new SecureString(i < defStrs_.Length ? defStrs_[i] : "");
			}
			n = bins.Length;
			bins = Grow(bins, defBins_.Length);
			for (int i = 0; i < bins.Length; i++) {
				if (i >= n || bins[i] == null) bins[i] = i < defBins_.Length && defBins_[i] != null ? (byte[])defBins_[i].Clone() : new byte[0];
			}
		}

		private static T[] Grow<T>(T[] src, int size) {
			if (src.Length >= size) return src;
			T[] dst = new T[size];
			System.Array.Copy(src, dst, src.Length);
			return dst;
		}

		public override byte[] ToByteArray() {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			try {
				StreamUtil.WriteInt(bos, pros.Length);
				for (int i = 0; i < pros.Length; i++) {
					StreamUtil.Write(bos, pros[i].ToByteArray(), true);
				}
				StreamUtil.WriteArray(bos, ints);
				StreamUtil.WriteArray(bos, lngs);
				StreamUtil.WriteArray(bos, strs);
				StreamUtil.WriteArray(bos, bins);
				return bos.ToByteArray();
			} finally {
				bos.Close();
			}
		}

		public override Property ToProperty() {
			Property p = new Property();
			p.pros = new Property[pros.Length];
			for (int i = 0; i < pros.Length; i++) p.pros[i] = pros[i].ToProperty();
			p.ints = new int[ints.Length];
			for (int i = 0; i < ints.Length; i++) p.ints[i] = ints[i];
			p.lngs = new long[lngs.Length];
			for (int i = 0; i < lngs.Length; i++) p.lngs[i] = lngs[i];
			p.strs = new string[strs.Length];
			for (int i = 0; i < strs.Length; i++) p.strs[i] = (string)strs[i];
			p.bins = new byte[bins.Length][];
			for (int i = 0; i < bins.Length; i++) p.bins[i] = bins[i];
			return p;
		}
	}
}
