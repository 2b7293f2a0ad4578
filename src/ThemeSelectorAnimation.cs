/*
 * Theme-selection loading animations: ThemeSelectorAnimation is a base with virtual hooks plus
 * helpers that read and persist the last measured machine loading time, and
 * ThemeSelectorObjectAnimator loads the configured animation prefab asynchronously once per
 * activation, registers it as _runningInstance and plays it over its own transform.
 * _runningInstance and _loaded are reset in the base OnMachineAfterDoneLoading, so an override
 * that skips the base leaves them as they were.
 */
using UnityEngine;

public class ThemeSelectorAnimation : MonoBehaviour
{
    public static ThemeSelectorAnimation _runningInstance = null;

    public bool _loaded = false;

    public System.Action OnAnimationFinished;

    public virtual void Fill(SlotMachineLobbyConfig config) { }

    public virtual void PlayAnimation(Transform newCard, SlotMachineLobbyConfig config) { _loaded = false; }

    public virtual void StopAnimation() { }

    public virtual void OnMachineLoad(System.Action unloadLobbyCb) { }

    public virtual void OnMachineAfterDoneLoading(System.Action onDoneCb)
    {
        _loaded = true;
        _runningInstance = null;
    }

    public float GetLoadingTime(SlotMachineLobbyConfig config)
    {
        bool loadFromAb = config._DlSlot;

        // _DlSlot selects the lltsmab value, otherwise lltsmr; a stored 0 falls back to 4 or 2
        // seconds respectively.
        float time = loadFromAb ? DataPersister.instance._log.lltsmab : DataPersister.instance._log.lltsmr;
        if(time == 0)
        {
            time = loadFromAb ? 4 : 2;
        }

        ZENLANIX.Debug.Log("GetLoadingTime: loadFromAb=" + loadFromAb + ", time=" + time.ToString("N2"));
        return time;
    }

    /// <summary>
    /// Writes the same field GetLoadingTime reads for the matching flag, so the next estimate uses
    /// this measurement.
    /// </summary>
    public void StoreLoadingTime(bool download, float loadingTime)
    {
        ZENLANIX.Debug.Log("StoreLoadingTime: download=" + download + ", time=" + loadingTime.ToString("N2"));

        if (download)
        {
            DataPersister.instance._log.lltsmab = loadingTime;
        }
        else
        {
            DataPersister.instance._log.lltsmr = loadingTime;
        }
    }
}

public class ThemeSelectorObjectAnimator : MonoBehaviour
{
    public float _animationTime = 3.0f;

    private GameObject _animationGO;
    private ThemeSelectorAnimation _animation;

    private bool _animating = false;

    /// <summary>
    /// An object with a ThemeSelectorAnimation is left to StopAnimation; a plain object without one
    /// is destroyed here.
    /// </summary>
    void OnDisable()
    {
        if(_animationGO != null)
        {
            if(_animation != null)
            {
                _animation.StopAnimation();
            }
            else
            {
                Destroy(_animationGO);
            }
        }

        // Cleared also while the load is still pending, or every later play request is ignored.
        _animating = false;
    }

    public void PlayShortAnimation(SlotMachineLobbyConfig config)
    {
        if (_animating)
        {
            return;
        }

        _animating = true;
        Animate(config);
    }

    void Animate(SlotMachineLobbyConfig config)
    {
        // The last lambda reports whether this animator still exists and is active and enabled
        // when the load completes.
        AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.themeLoadingAnimation, true, (go) =>
        {
            if (go != null)
            {
                _animationGO = go;
                _animation = _animationGO.GetComponent<ThemeSelectorAnimation>();

                if (_animation != null)
                {
                    ThemeSelectorAnimation._runningInstance = _animation;
                    _animation.PlayAnimation(transform, config);
                }
                else
                {
                    // set to same position as cards
                    _animationGO.transform.position = transform.position;
                }
            }
        },
        (o) => { return this != null && gameObject != null && isActiveAndEnabled; },
        false);
    }
}
