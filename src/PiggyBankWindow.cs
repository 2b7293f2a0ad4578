using System;

/// <summary>
/// The piggy bank window.
/// </summary>
public class PiggyBankWindow : WindowV2
{
	public static bool ShouldHighlightPiggyBank(bool fromLobby)
	{
		throw new NotImplementedException();
	}
}
