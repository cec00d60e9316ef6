using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace bririlin.unity.util {
	/// <summary>
	/// Encrypts stored records with the current key: a check (the first 4 bytes of the plain data's SHA-256), then the data
	/// XORed with a SHA-256 key stream. Decrypting with another key fails the check and throws
	/// IllegalFileException.
	/// </summary>
	public class Encrypter {

		private static byte[] key_ = new byte[0];
		private static Stack<byte[]> backup_ = new Stack<byte[]>();

		public static void SetEncryptionKey(byte[] key) {
			key_ = key == null ? new byte[0] : (byte[])key.Clone();
		}

		/// <summary>
		/// Keeps the current key; RestoreKey puts it back (pairs may nest).
		/// </summary>
		public static void BackupKey() {
			backup_.Push(key_);
		}

		public static void RestoreKey() {
			if (backup_.Count > 0) {
				key_ = backup_.Pop();
			}
		}

		private static void Apply(byte[] key, byte[] data, int offset) {
			using (SHA256 sha = SHA256.Create()) {
				byte[] block = new byte[key.Length + 4];
				Array.Copy(key, block, key.Length);
				for (int i = 0, counter = 0; offset + i < data.Length; counter++) {
					block[key.Length] = (byte)(counter >> 24);
					block[key.Length + 1] = (byte)(counter >> 16);
					block[key.Length + 2] = (byte)(counter >> 8);
					block[key.Length + 3] = (byte)counter;
					byte[] stream = sha.ComputeHash(block);
					for (int j = 0; j < stream.Length && offset + i < data.Length; j++, i++) {
						data[offset + i] ^= stream[j];
					}
				}
			}
		}

		private static byte[] Check(byte[] data) {
			using (SHA256 sha = SHA256.Create()) {
				return sha.ComputeHash(data);
			}
		}

		public static byte[] Encrypt(byte[] data) {
			return Encrypt(data, key_);
		}

		public static byte[] Encrypt(byte[] data, byte[] key) {
			if (key == null) key = key_;
			byte[] result = new byte[data.Length + 4];
			Array.Copy(Check(data), result, 4);
			Array.Copy(data, 0, result, 4, data.Length);
			Apply(key, result, 4);
			return result;
		}

		public static byte[] Decrypt(byte[] data) {
			return Decrypt(data, key_);
		}

		/// <summary>
		/// The plain data; throws IllegalFileException when the data is broken or was encrypted
		/// with another key.
		/// </summary>
		public static byte[] Decrypt(byte[] data, byte[] key) {
			if (key == null) key = key_;
			if (data == null || data.Length < 4) {
				throw new IllegalFileException();
			}
			byte[] work = (byte[])data.Clone();
			Apply(key, work, 4);
			byte[] result = new byte[work.Length - 4];
			Array.Copy(work, 4, result, 0, result.Length);
			byte[] crc = Check(result);
			for (int i = 0; i < 4; i++) {
				if (crc[i] != work[i]) {
					throw new IllegalFileException();
				}
			}
			return result;
		}
	}
}
