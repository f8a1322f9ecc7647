/*
 * Wraps a byte array whose length must be a nonzero power of two, such as 1024. MessageEnd tracks
 * how many bytes are in use.
 */
using System;

namespace CaltaTix.Legion.Quark
{
	public class ByteBuffer
	{
		public ByteBuffer(int length)
		{
			if (!IsPowerOfTwo(length))
				throw new InvalidOperationException("buffer size is NPOT.");

			Bytes = new byte[length];
		}

		public byte[] Bytes { get; private set; }
		public int MessageEnd { get; set; }
		public int BufferSize { get { return Bytes.Length; } }

		private bool IsPowerOfTwo(int x)
		{
			return (x != 0) && ((x & (x - 1)) == 0);
		}
	}
}
