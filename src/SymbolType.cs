/// <summary>
/// The kind of a symbol, shared by the symbols of one group.
/// </summary>
public enum SymbolType
{
}
