/*
 * Serves bytes from one array between a start offset and an end index. Read, Skip and Available
 * all move or measure the one cursor pos_, and Mark and Reset save and restore it, so reads after
 * Reset repeat the same bytes.
 */
using System;

namespace java.io {
	/// <summary>
	/// Java's ByteArrayInputStream: reads a byte array, with mark and reset.
	/// </summary>
	public class ByteArrayInputStream : InputStream {
		protected byte[] buf_;
		protected int pos_;
		protected int count_;
		protected int mark_;

		public ByteArrayInputStream(byte[] buf) : this(buf, 0, buf.Length) {
		}

		public ByteArrayInputStream(byte[] buf, int offset, int length) {
			buf_ = buf;
			pos_ = offset;
			// count_ is an end index clamped to the array: a length of 10 with offset 8 and length
			// 5 gives 10, so only two bytes can be read.
			count_ = Math.Min(offset + length, buf.Length);
			mark_ = offset;
		}

		public override int Read() {
			return pos_ < count_ ? buf_[pos_++] : -1;
		}

		public override int Read(byte[] b, int off, int len) {
			if (off < 0 || len < 0 || len > b.Length - off) {
				throw new IndexOutOfRangeException("off " + off + " len " + len + " length " + b.Length);
			}
			if (pos_ >= count_) {
				return -1;
			}
			int n = Math.Min(len, count_ - pos_);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		public override long Skip(long n) {
			long k = Math.Max(0, Math.Min(n, count_ - pos_));
			pos_ += (int)k;
			return k;
		}

		public override int Available() {
			return count_ - pos_;
		}

		public override bool MarkSupported() {
			return true;
		}

		public override void Mark(int readlimit) {
			// readlimit is not used, so a mark stays valid however far the stream reads.
			mark_ = pos_;
		}

		public override void Reset() {
			pos_ = mark_;
		}
	}
}
