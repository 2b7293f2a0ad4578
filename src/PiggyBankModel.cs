/// <summary>
/// The piggy bank model; GameLoadingManager creates it when the game settings use the piggy bank.
/// </summary>
public class PiggyBankModel
{
}
