using UnityEngine;

/// <summary>
/// The light-up credit and level displays of the lights machines.
/// </summary>
public class UiManagerLights : MonoBehaviour
{
    public static UiManagerLights instance;

    /// <summary>
    /// The lights that flash around the credits and the level.
    /// </summary>
    public GameObject _creditsLights;
    public GameObject _levelLights;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The credit lights flash while animate; stop puts them out whatever animate says.
    /// </summary>
    public void AnimateCredits(bool animate, bool stop)
    {
        _creditsLights.SetActive(animate && !stop);
    }

    public void AnimateLevel(bool animate)
    {
        _levelLights.SetActive(animate);
    }
}
