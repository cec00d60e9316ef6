/*
 * Static bit helpers: mask tests, setting and clearing mask bits at several integer widths, and
 * packing two halves into a wider integer or splitting one back. Each operation returns a new
 * value. Each Split overload returns its own static array, which the next call to that overload
 * overwrites.
 */
namespace bririlin.unity.util
{
    /// <summary>
    /// ビット演算ユーティリティを提供します。
    /// </summary>
    public class BitUtil
    {
        private BitUtil() { }




        // メソッド     *************************************
        /// <summary>
        /// ビット値を確認します。
        /// </summary>
        public static bool Check(long v, long bit)

        {

            // True if any bit of the mask is set, not all of them: v 0b0101 with bit 0b0110 gives
            // true.
            return (v & bit) != 0;
        }



        /// <summary>
        /// ビット値を立てます。
        /// 演算子 メソッド
        /// </summary>
        public static long On(long v, long bit)
        {
            return v | bit;

        }




        /// <summary>
        /// ビット値を降ろします。
        /// 演算子 メソッド
        /// </summary>
        public static long Off(long v, long bit)
        {

            // Assigning v changes only the parameter, so callers must use the return value. For
            // example, v 0b0111 with bit 0b0010 gives 0b0101.
            return v = v & ~bit;
        }



        /// <summary>
        /// ビット値を確認します。
        /// </summary>
        public static bool Check(int v, int bit)

        {

            return (v & bit) != 0;
        }



        /// <summary>
        /// ビット値を立てます。
        /// 演算子 メソッド
        /// </summary>
        public static int On(int v, int bit)
        {
            return v | bit;

        }




        /// <summary>
        /// ビット値を降ろします。
        /// 演算子 メソッド
        /// </summary>
        public static int Off(int v, int bit)
        {

            return v = v & ~bit;
        }





        /// <summary>
        /// ビット値を立てます。
        /// 演算子 メソッド
        /// </summary>
        public static int On(sbyte v, sbyte bit)
        {
            // sbyte | sbyte is promoted to int, hence the int result, with negative values
            // sign-extended; On(-128, 1) gives -127.
            return v | bit;

        }




        /// <summary>
        /// ビット値を降ろします。
        /// 演算子 メソッド
        /// </summary>
        public static sbyte Off(sbyte v, sbyte bit)
        {

            return v = (sbyte)(v & ~bit);
        }


        /// <summary>
        /// ビット値を立てます。
        /// 演算子 メソッド
        /// </summary>
        public static int On(byte v, byte bit)
        {
            // Byte operands are promoted to int as well, and the result stays within 0..255.
            return v | bit;

        }




        /// <summary>
        /// ビット値を降ろします。
        /// 演算子 メソッド
        /// </summary>
        public static byte Off(byte v, byte bit)
        {

            return v = (byte)(v & ~bit);
        }



        /// <summary>
        /// ビット値を立てます。
        /// 演算子 メソッド
        /// </summary>
        public static short On(short v, short bit)
        {
            return (short)(v | bit);

        }




        /// <summary>
        /// ビット値を降ろします。
        /// 演算子 メソッド
        /// </summary>
        public static short Off(short v, short bit)
        {

            return v = (short)(v & ~bit);
        }


        // Encode、Decode   *****************************************
        /// <summary>
        /// byteをshortにコードします。
        /// </summary>
        public static short Join(byte high, byte low)
        {
            // For example, high 0x12 and low 0x34 give 0x1234.
            return (short)(((high & 0xFF) << 8) | (low & 0xFF));
        }

        /// <summary>
        /// sbyteをshortにコードします。
        /// </summary>
        public static short Join(sbyte high, sbyte low)
        {
            // Masking with 0xFF strips the sign extension: high -1 and low 1 give 0xFF01, which is
            // -255 as a short.
            return (short)(((high & 0xFF) << 8) | (low & 0xFF));
        }



        /// <summary>
        /// shortをsbyteにデコードします。
        /// </summary>
        static sbyte[] split_tmpB = new sbyte[2];
        public static sbyte[] Split(short value)
        {

            // The buffer is shared, so copy the result before calling Split(short) again.
            // Split(-255) gives {-1, 1}, reversing Join.
            split_tmpB[0] = (sbyte)((value & 0xFF00) >> 8);
            split_tmpB[1] = (sbyte)(value & 0xFF);

            return split_tmpB;
        }

        /// <summary>
        /// short→int
        /// </summary>

        public static int Join(short high, short low)
        {
            return ((high & 0xFFFF) << 16 | (low & 0xFFFF));
        }



        /// <summary>
        /// intからshortにデコードします。
        /// </summary>
        static short[] split_tmpS = new short[2];
        public static short[] Split(int value)
        {
            // 0xFFFF0000 is a uint literal, so the and is done in long on the sign-extended value,
            // which is then shifted and cast. Split(-1) gives {-1, -1}.
            split_tmpS[0] = (short)((value & 0xFFFF0000) >> 16);
            split_tmpS[1] = (short)(value & 0xFFFF);

            return split_tmpS;
        }

        /// <summary>
        /// intからlongにコードします。
        /// </summary>
        public static long Join(int high, int low)
        {
            // The 0xFFFFFFFFL masks keep a negative low from filling the high half with ones:
            // Join(1, -1) gives 0x1FFFFFFFF.
            return ((high & 0xFFFFFFFFL) << 32 | (low & 0xFFFFFFFFL));
        }


        /// <summary>
        /// longからintにデコードします。
        /// </summary>
        static int[] split_tmpI = new int[2];
        public static int[] Split(long value)
        {
            ulong a = 0xFFFFFFFF00000000;
            // The high word is masked, arithmetically shifted by 32 and cast; the low word is
            // simply truncated to 32 bits.
            split_tmpI[0] = (int)((value & (long)a) >> 32);
            split_tmpI[1] = (int)((value & 0xFFFFFFFF));

            return split_tmpI;
        }



        private static int EncodeInt(params int[] values)
        {
            return 0;
        }
    }
}
