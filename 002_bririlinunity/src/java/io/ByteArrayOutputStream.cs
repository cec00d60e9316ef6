using System;

namespace java.io {
	/// <summary>
	/// Java's ByteArrayOutputStream: collects the written bytes in a growing array.
	/// </summary>
	public class ByteArrayOutputStream : OutputStream {
		protected byte[] buf_;
		protected int count_;

		public ByteArrayOutputStream() : this(32) {
		}

		public ByteArrayOutputStream(int size) {
			buf_ = new byte[size];
		}

		private void EnsureCapacity(int minCapacity) {
			if (minCapacity > buf_.Length) {
				Array.Resize(ref buf_, Math.Max(buf_.Length * 2, minCapacity));
			}
		}

		public override void Write(int b) {
			EnsureCapacity(count_ + 1);
			buf_[count_++] = (byte)b;
		}

		public override void Write(byte[] b, int off, int len) {
			if (off < 0 || len < 0 || len > b.Length - off) {
				throw new IndexOutOfRangeException("off " + off + " len " + len + " length " + b.Length);
			}
			EnsureCapacity(count_ + len);
			Array.Copy(b, off, buf_, count_, len);
			count_ += len;
		}

		/// <summary>
		/// A copy of the bytes written so far.
		/// </summary>
		public byte[] ToByteArray() {
			byte[] copy = new byte[count_];
			Array.Copy(buf_, copy, count_);
			return copy;
		}

		public int Size() {
			return count_;
		}

		public void Reset() {
			count_ = 0;
		}
	}
}
