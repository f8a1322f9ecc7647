/*
 * Header bit flags in one byte; Encrypted | IsSpeedTick gives 3.
 */
using System;

namespace CaltaTix.Legion.Quark
{
	[Flags]
	public enum HeaderFlags : byte
	{
		None = 0,
		Encrypted = 1,
		IsSpeedTick = 1 << 1
	}
}
