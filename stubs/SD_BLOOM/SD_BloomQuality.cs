// Stand-in for the SD BLOOM asset's SD_BloomQuality (the asset is not part of this project).
namespace SD_BLOOM
{
    /// <summary>How finely the bloom is computed, from the cheapest to full resolution.</summary>
    public enum SD_BloomQuality
    {
        Fastest,
        Fast,
        Normal,
        Reference
    }
}
