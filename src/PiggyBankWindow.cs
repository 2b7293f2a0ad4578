/// <summary>
/// The piggy bank window.
/// </summary>
public class PiggyBankWindow : WindowV2
{
	/// <summary>
	/// The piggy bank is pointed out (opened when the store closes without a purchase) in games that
	/// have one.
	/// </summary>
	public static bool ShouldHighlightPiggyBank(bool fromLobby)
	{
		return GameSettings.instance._usePiggyBank;
	}
}
