using UnityEngine;

/// <summary>
/// The bonus bar of CustomFreeSpinSymbolReward on the theme, that BonusBarFlow tracks.
/// </summary>
public class CustomFreeSpinSymbolRewardView : MonoBehaviour
{
}
