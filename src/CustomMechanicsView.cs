using UnityEngine;

/// <summary>
/// The on-screen side of a theme's mechanics, on the theme's prefab: it hooks into the machine's
/// events while the theme is live and lets go of them when the theme goes.
/// </summary>
public abstract class CustomMechanicsView : MonoBehaviour
{
    protected abstract void Init();

    protected abstract void Unload();

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void OnDestroy()
    {
        Unload();
    }
}
