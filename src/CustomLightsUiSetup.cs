/// <summary>
/// The UI choices of the lights games: the laughing head and the reel animation, with their sounds.
/// </summary>
public static class CustomLightsUiSetup
{
    public static bool useLaughingHead;
    public static bool useReelAnimation;
}
