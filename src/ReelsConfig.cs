using UnityEngine;

/// <summary>
/// The layout of a machine's reels.
/// </summary>
public class ReelsConfig : MonoBehaviour
{
    /// <summary>
    /// The reel layouts a footprint can hold a config for.
    /// </summary>
    public enum ReelsConfiguration
    {
    }

    public int _NumReels;
}
