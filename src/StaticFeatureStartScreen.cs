using UnityEngine;

/// <summary>
/// A feature's intro screen (free spins, bonus game): the machine instantiates the theme's prefab
/// and shows it; the feature waits while it is shown. Screens hide themselves when their intro
/// ends, or when the player moves them on.
/// </summary>
public class StaticFeatureStartScreen : MonoBehaviour
{
    /// <summary>
    /// True from Show until the screen is hidden.
    /// </summary>
    public bool _shown;

    public virtual void Show(bool autoDestroy = false)
    {
        FC.Debug.Log(GetType().Name + ".Show");
    }

    public virtual void Hide()
    {
        FC.Debug.Log(GetType().Name + ".Hide");
    }
}
