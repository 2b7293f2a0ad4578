using UnityEngine;

/// <summary>
/// A theme's background that changes for free spins.
/// </summary>
public class CustomBackgroundChanger : MonoBehaviour
{
    public GameObject _normalBackground;
    public GameObject _freeSpinsBackground;

    public void ToggleFreeSpinsBackground(bool freeSpins)
    {
        _normalBackground.SetActive(!freeSpins);
        _freeSpinsBackground.SetActive(freeSpins);
    }
}
