/// <summary>
/// Drops random symbols on the board when its conditions are met.
/// </summary>
public class CustomRandomSymbolsWithConditions : CustomMechanics
{
    public bool _triggered;
}
