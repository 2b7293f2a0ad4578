using UnityEngine;

/// <summary>
/// The anticipation effect on a reel, made from the theme's prefab.
/// </summary>
public class AnticipationVFXController : MonoBehaviour
{
    /// <summary>
    /// A new effect starts with its particles cleared, so it plays from the start when shown.
    /// </summary>
    public void OnCreate()
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            particles.Clear();
        }
    }
}
