using System;

/// <summary>
/// The kinds of win a forced win can make, as flags: tuning type n is the bit 2^(n-1)
/// (ForcedWin's constructor).
/// </summary>
[Flags]
public enum ForcedWinType
{
	None = 0,
	BigWin = 1,
}
