/// <summary>
/// The symbols a reel can show. Server spins send these as bytes and quest tuning names them.
/// </summary>
public enum SymbolValue
{
    None,
    Hi_Wild,
    Hi_Scatter,
    Hi_Bonus,
    Hi_Special1,
    Mid4,
    Mid5,
    Mid6,
    Mid7,
    Blank,
    END_ENUM,
}
