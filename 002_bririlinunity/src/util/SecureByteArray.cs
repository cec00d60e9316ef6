/*
 * Keeps a masked copy of the given bytes next to a per-byte mask. The caller's array is only read,
 * and each ToArray call builds a new plain array, so changing that array leaves the stored bytes
 * alone.
 */
using System;
using bririlin.unity.secure;

namespace bririlin.unity.util {
	/// <summary>
	/// Bytes kept masked in memory (e.g. an encryption key); ToArray gives a plain copy.
	/// </summary>
	public class SecureByteArray
	{
		private byte[] mask_;
		private byte[] value_;

		public SecureByteArray(byte[] value) {
			if (value == null) value = new byte[0];
			mask_ = new byte[value.Length];
			value_ = new byte[value.Length];
			for (int i = 0; i < value.Length; i++) {
				// The low bit is forced on, so every mask byte is odd and never zero.
				mask_[i] = (byte)(XConfig.NextInt() | 1);
				value_[i] = (byte)(value[i] ^ mask_[i]);
			}
		}

		public int Length {
			get { return value_.Length; }
		}

		public byte[] ToArray() {
			byte[] plain = new byte[value_.Length];
			for (int i = 0; i < plain.Length; i++) {
				plain[i] = (byte)(value_[i] ^ mask_[i]);
			}
			return plain;
		}

		public static explicit operator byte[](SecureByteArray s) {
			return s == null ? null : s.ToArray();
		}

		public static implicit operator SecureByteArray(byte[] s) {
			return s == null ? null : new SecureByteArray(s);
		}
	}
}
