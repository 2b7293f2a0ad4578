/// <summary>
/// The kind of a symbol, shared by the symbols of one group: the high symbols (wild, scatter,
/// bonus, specials) and the mid symbols; blanks and none are of no kind.
/// </summary>
public enum SymbolType
{
    None,
    High,
    Mid,
}
