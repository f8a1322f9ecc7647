namespace CaltaTix.Legion.Quark
{
	/// <summary>
	/// The flag byte that ends a frame's 5-byte header (see HeaderFlags).
	/// </summary>
	public struct Header
	{
		private HeaderFlags _flags;

		public Header(byte headerByte)
		{
			_flags = (HeaderFlags)headerByte;
		}

		public bool IsEncrypted
		{
			get { return (_flags & HeaderFlags.Encrypted) != 0; }
			set { _flags = value ? _flags | HeaderFlags.Encrypted : _flags & ~HeaderFlags.Encrypted; }
		}

		public bool IsSpeedTick
		{
			get { return (_flags & HeaderFlags.IsSpeedTick) != 0; }
		}

		public byte HeaderByte
		{
			get { return (byte)_flags; }
		}
	}
}
