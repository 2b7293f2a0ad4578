/// <summary>
/// A theme's free spins rewarded by symbols on the lights machines' bonus bar; BonusBarFlow looks it up
/// on the theme (a theme without it shows no bonus bar).
/// </summary>
public class CustomFreeSpinSymbolReward : CustomMechanics
{
}
