/*
 * Serializes a tree of properties into one byte array: first the child count and each child's own
 * bytes, then the int, long, string and byte-array lists. Changing this order changes the byte
 * layout.
 */
using java.io;

namespace bririlin.unity.util {
	/// <summary>
	/// The plain form of a SecureProperty (same layout, plain values).
	/// </summary>
	public class Property : PropertyBase
	{
		public Property[] pros = new Property[0];
		public int[] ints = new int[0];
		public long[] lngs = new long[0];
		public string[] strs = new string[0];

		public Property() {
			// bins comes from PropertyBase; starting it empty means a new Property has no null
			// list.
			bins = new byte[0][];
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
			return this;
		}
	}
}
