/// <summary>
/// The names of the game's own layers.
/// </summary>
public static class Layers
{
    public const string symbols = "Symbols";
    public const string offScreenSymbols = "OffScreenSymbols";
}
