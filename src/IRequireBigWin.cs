/// <summary>
/// A component that works with the big win banner.
/// </summary>
public interface IRequireBigWin
{
    BigWinText _bigWin { get; set; }
}
