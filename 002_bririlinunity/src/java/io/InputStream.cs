using System;
using System.Collections.Generic;

namespace java.io {
	/// <summary>
	/// Java's InputStream: bytes read one at a time or into a buffer, -1 at the end. It also keeps
	/// the stack of section versions that StreamUtil.ReadVersion pushes.
	/// </summary>
	public abstract class InputStream : IDisposable {
		private readonly Stack<int> versions_ = new Stack<int>();

		/// <summary>
		/// The next byte (0 to 255), or -1 at the end of the stream.
		/// </summary>
		public abstract int Read();

		public int Read(byte[] b) {
			return Read(b, 0, b.Length);
		}

		/// <summary>
		/// Reads up to len bytes into b from off; returns how many, or -1 at the end of the stream.
		/// </summary>
		public virtual int Read(byte[] b, int off, int len) {
			if (off < 0 || len < 0 || len > b.Length - off) {
				throw new IndexOutOfRangeException("off " + off + " len " + len + " length " + b.Length);
			}
			if (len == 0) {
				return 0;
			}
			int c = Read();
			if (c == -1) {
				return -1;
			}
			b[off] = (byte)c;
			int i = 1;
			for (; i < len; i++) {
				c = Read();
				if (c == -1) {
					break;
				}
				b[off + i] = (byte)c;
			}
			return i;
		}

		public virtual long Skip(long n) {
			long skipped = 0;
			while (skipped < n && Read() != -1) {
				skipped++;
			}
			return skipped;
		}

		/// <summary>
		/// Bytes that can be read without blocking.
		/// </summary>
		public virtual int Available() {
			return 0;
		}

		public virtual bool MarkSupported() {
			return false;
		}

		public virtual void Mark(int readlimit) {
			// As in Java, a stream without mark support ignores the mark; Reset then throws.
		}

		public virtual void Reset() {
			throw new System.IO.IOException("mark/reset not supported");
		}

		public virtual void Close() {
			// As in Java, the base stream holds nothing to release.
		}

		public void Dispose() {
			Close();
		}

		/// <summary>
		/// Enters a section written with the given version code.
		/// </summary>
		public void PushVersion(int code) {
			versions_.Push(code);
		}

		/// <summary>
		/// Leaves the innermost section.
		/// </summary>
		public void PopVersion() {
			versions_.Pop();
		}
	}
}
