using System;

namespace java.io {
	/// <summary>
	/// Java's OutputStream: Write(b) writes the low 8 bits of b.
	/// </summary>
	public abstract class OutputStream : IDisposable {
		public abstract void Write(int b);

		public void Write(byte[] b) {
			Write(b, 0, b.Length);
		}

		public virtual void Write(byte[] b, int off, int len) {
			if (off < 0 || len < 0 || len > b.Length - off) {
				throw new IndexOutOfRangeException("off " + off + " len " + len + " length " + b.Length);
			}
			for (int i = 0; i < len; i++) {
				Write(b[off + i]);
			}
		}

		public virtual void Flush() {
			// As in Java, the base stream buffers nothing.
		}

		public virtual void Close() {
			Flush();
		}

		public void Dispose() {
			Close();
		}
	}
}
