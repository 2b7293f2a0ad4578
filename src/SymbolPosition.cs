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

    /// <summary>
    /// One number for the cell, the same for equal cells: reel times 100 plus the position.
    /// </summary>
    public static int GetUniqueIntBoardPosition(int reel, int position)
    {
        return reel * 100 + position;
    }
}
