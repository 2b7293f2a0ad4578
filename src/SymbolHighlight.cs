/// <summary>
/// How a reel symbol is highlighted when its win is shown.
/// </summary>
public enum SymbolHighlight
{
    Payline,
}
