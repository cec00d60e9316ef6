/*
 * Wraps .NET Base64 conversion with UTF-8 on the text side. Decoding reads bytes as UTF-8 text
 * before decoding, and encoding turns a string into UTF-8 bytes first. Decoding reports failure by
 * returning null rather than throwing.
 */
using UnityEngine;
using System;

namespace bririlin.unity.util
{
    /// <summary>
    /// base64変換ツールを提供します。
    /// とくにC#のstringで不正なUnicode文字が使用される場合、デコード時にエラーをチェックできます。
    /// </summary>
    public class Base64
    {
        private Base64() { }




        // Public Methods   ********************************

        /// <summary>
        /// base64文字配列をbyte配列にデコードする
        /// </summary>
        /// <returns>デコードされたbyte配列 / 失敗したらnull</returns>
        /// <param name="bytes">デコードするbyte配列</param>
        public static byte[] Decode(byte[] bytes)
        {
            // Invalid UTF-8 becomes replacement characters, which then fail Base64 decoding and
            // yield null.
            return Decode(System.Text.Encoding.UTF8.GetString(bytes));
        }


        /// <summary>
        /// base64文字列をbyte配列にデコードする
        /// </summary>
        /// <returns>デコードされたbyte配列 / 失敗したらnull</returns>
        public static byte[] Decode(string str)
        {
            try
            {
                // Every exception is caught, including a null string or bad padding, so null is
                // the only failure signal.
                return Convert.FromBase64String(str);
            }
            catch (Exception)
            {
                return null;
            }
        }



        /// <summary>
        /// byte配列を文字列にエンコードします。
        /// </summary>
        public static string Encode(byte[] bytes)
        {
            // For example, bytes {1,2,3} give "AQID".
            return Convert.ToBase64String(bytes);
        }


        /// <summary>
        /// 文字列にエンコードします。
        /// </summary>
        public static string Encode(string str)
        {
            return Encode(System.Text.Encoding.UTF8.GetBytes(str));
        }

    }










}
