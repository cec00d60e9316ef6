/*
 * Converts integers and floats to and from 2, 4 or 8 byte arrays through one shared pair of
 * helpers: ToBits folds bytes into a ulong and FromBits unfolds one. Every typed method only picks
 * the size and casts, and floats and doubles travel as their raw IEEE 754 bit patterns.
 */
using System;

namespace bririlin.unity.util {
	/// <summary>
	/// Numbers to bytes and back. Big-endian (Java's order) unless bigEndian is false.
	/// </summary>
	public class EncodeUtil {

		/// <summary>
		/// Reads the first size bytes of data, so a shorter array throws IndexOutOfRangeException
		/// and extra bytes are ignored. {0x01, 0x02} gives 0x0102 = 258 big-endian, or 0x0201 = 513
		/// little-endian.
		/// </summary>
		private static ulong ToBits(byte[] data, int size, bool bigEndian) {
			ulong v = 0;
			for (int i = 0; i < size; i++) {
				int n = bigEndian ? i : size - 1 - i;
				v = (v << 8) | data[n];
			}
			return v;
		}

		private static byte[] FromBits(ulong v, int size, bool bigEndian) {
			byte[] data = new byte[size];
			for (int i = 0; i < size; i++) {
				// Big-endian fills from the end because the lowest byte comes out first: 258 in
				// two bytes becomes {0x01, 0x02}.
				int n = bigEndian ? size - 1 - i : i;
				data[n] = (byte)(v & 0xff);
				v >>= 8;
			}
			return data;
		}

		public static short ByteAryToShort(byte[] data, bool bigEndian = true) {
			// The unchecked cast keeps only the low bits, so {0xFF, 0xFF} reads as -1 here and as
			// 65535 in ByteAryToUShort.
			return unchecked((short)ToBits(data, 2, bigEndian));
		}
		public static ushort ByteAryToUShort(byte[] data, bool bigEndian = true) {
			return unchecked((ushort)ToBits(data, 2, bigEndian));
		}
		public static int ByteAryToInt(byte[] data, bool bigEndian = true) {
			return unchecked((int)ToBits(data, 4, bigEndian));
		}
		public static uint ByteAryToUInt(byte[] data, bool bigEndian = true) {
			return unchecked((uint)ToBits(data, 4, bigEndian));
		}
		public static long ByteAryToLong(byte[] data, bool bigEndian = true) {
			return unchecked((long)ToBits(data, 8, bigEndian));
		}
		public static ulong ByteAryToULong(byte[] data, bool bigEndian = true) {
			return ToBits(data, 8, bigEndian);
		}
		public static float ByteAryToFloat(byte[] data, bool bigEndian = true) {
			return BitConverter.Int32BitsToSingle(ByteAryToInt(data, bigEndian));
		}
		public static double ByteAryToDouble(byte[] data, bool bigEndian = true) {
			return BitConverter.Int64BitsToDouble(ByteAryToLong(data, bigEndian));
		}

		public static byte[] ShortToByteAry(short value, bool bigEndian = true) {
			// The signed overloads reinterpret the bits as unsigned, so -1 becomes all 0xFF bytes.
			return FromBits(unchecked((ushort)value), 2, bigEndian);
		}
		public static byte[] ShortToByteAry(ushort value, bool bigEndian = true) {
			return FromBits(value, 2, bigEndian);
		}
		public static byte[] IntToByteAry(int value, bool bigEndian = true) {
			return FromBits(unchecked((uint)value), 4, bigEndian);
		}
		public static byte[] IntToByteAry(uint value, bool bigEndian = true) {
			return FromBits(value, 4, bigEndian);
		}
		public static byte[] LongToByteAry(long value, bool bigEndian = true) {
			return FromBits(unchecked((ulong)value), 8, bigEndian);
		}
		public static byte[] LongToByteAry(ulong value, bool bigEndian = true) {
			return FromBits(value, 8, bigEndian);
		}
		public static byte[] FloatToByteAry(float value, bool bigEndian = true) {
			return IntToByteAry(BitConverter.SingleToInt32Bits(value), bigEndian);
		}
		public static byte[] DoubleToByteAry(double value, bool bigEndian = true) {
			return LongToByteAry(BitConverter.DoubleToInt64Bits(value), bigEndian);
		}
	}
}
