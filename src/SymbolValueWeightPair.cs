/// <summary>
/// A symbol and its weight in a weighted draw.
/// </summary>
[System.Serializable]
public class SymbolValueWeightPair
{
    public SymbolValue _symbolValue;
    public int _weight;
}
