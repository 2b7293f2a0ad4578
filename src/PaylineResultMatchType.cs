/// <summary>
/// How the symbols of a win lie: in a row from the first reel along the payline.
/// </summary>
public enum PaylineResultMatchType
{
    InARow,
}
