/// <summary>
/// The sounds a reel plays when it lands; ReelSpinInfo turns the common landing sound into the one
/// for the symbols that landed.
/// </summary>
public enum ReelSpinSFX
{
    CommonLandingSound,
    ScatterLand,
    BonusLand,
    WildLand,
    VOOneMore,
    VOTwoMore,
    ThemeLaughingHead,
    ThemeReelAnimation,
}
