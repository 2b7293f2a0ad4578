// Stand-in for 2D Toolkit's tk2dSystem (2D Toolkit is not part of this project).
/// <summary>Holds which resolution of the sprite collections ("1x", "2x", ...) is loaded.</summary>
public static class tk2dSystem
{
    public static string CurrentPlatform = "";
}
