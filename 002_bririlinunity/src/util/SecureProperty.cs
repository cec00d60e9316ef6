using java.io;

namespace bririlin.unity.util {
	/// <summary>
	/// A save's typed arrays (sub-properties, ints, longs, strings, binaries) held as secure
	/// values. ToByteArray writes them and Load reads them back; a loaded array shorter than the
	/// default size is padded, so data added by a newer version starts at 0 / "".
	/// </summary>
	public class SecureProperty : PropertyBase
	{
		public SecureProperty[] pros;
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;

		private int[] defaultSizes_;

		public SecureProperty(int proNum, int intNum, int lngNum, int strNum, int binNum) {
			defaultSizes_ = new int[] { proNum, intNum, lngNum, strNum, binNum };
			pros = new SecureProperty[0];
			ints = new SecureInt[0];
			lngs = new SecureLong[0];
			strs = new SecureString[0];
			bins = new byte[0][];
			Fill();
		}

		/// <summary>
		/// Reads what ToByteArray wrote; null or empty data gives the default arrays.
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
						pros[i] = new SecureProperty(0, 0, 0, 0, 0);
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
		/// Grows each array to its default size and replaces missing entries.
		/// </summary>
		private void Fill() {
			pros = Grow(pros, defaultSizes_[TYPE_PRO]);
			ints = Grow(ints, defaultSizes_[TYPE_INT]);
			lngs = Grow(lngs, defaultSizes_[TYPE_LNG]);
			strs = Grow(strs, defaultSizes_[TYPE_STR]);
			bins = Grow(bins, defaultSizes_[TYPE_BIN]);
			for (int i = 0; i < pros.Length; i++) {
				if (pros[i] == null) pros[i] = new SecureProperty(0, 0, 0, 0, 0);
			}
			for (int i = 0; i < strs.Length; i++) {
				if (strs[i] == null) strs[i] = new SecureString("");
			}
			for (int i = 0; i < bins.Length; i++) {
				if (bins[i] == null) bins[i] = new byte[0];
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
