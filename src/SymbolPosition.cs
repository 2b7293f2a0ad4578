/// <summary>
/// A cell of the board: the reel and the position on it. Two positions with the same cell are equal.
/// </summary>
public struct SymbolPosition
{
    public int _reel;
    public int _position;

    public SymbolPosition(int reel, int position)
    {
        _reel = reel;
        _position = position;
    }
}
