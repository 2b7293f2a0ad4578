/// <summary>
/// The symbols a reel can show. Server spins send these as bytes and quest tuning names them.
/// </summary>
public enum SymbolValue
{
    None,
    Hi_Wild,
    Hi_Scatter,
}
