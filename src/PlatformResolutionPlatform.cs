/// <summary>
/// The platform a resolution setting is for (BrainPrefab._platformResolution).
/// </summary>
public enum PlatformResolutionPlatform
{
}
