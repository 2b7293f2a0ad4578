/*
 * Switches a UI element between a resting look and an animated look, in one of two modes chosen by
 * _useScaleTween. In swap mode Play hides _static and shows _animated, optionally rewinding their
 * particles and Spine skeletons, and Stop swaps them back. In scale mode Play punches the scale of
 * a transform with a DOTween and shows _vfx. When _autoStop is set, Update counts time since Play
 * and calls Stop once _duration has passed, in either mode.
 */
using UnityEngine;
using DG.Tweening;

public class CustomUIAnimation : MonoBehaviour {

    public float _duration = 1F, _additionalScale;
    public GameObject _static, _animated;
    public bool _autoStop, _rewindOnPlay, _useScaleTween;
    public Transform _transformToScale;
    public int _scaleLoops;
    public GameObject _vfx;

    /// <summary>
    /// Seconds since the last Play; only advanced while _autoStop and _animating are both set.
    /// </summary>
    private float _timePlaying;
    private bool _animating;
    private Tween _punch;

    /// <summary>
    /// Puts swap mode in its resting state at start; scale mode leaves both objects as they are in
    /// the scene.
    /// </summary>
    void Awake()
    {
        if (!_useScaleTween)
        {
            if (_static != null)
            {
                _static.SetActive(true);
            }

            if (_animated != null)
            {
                _animated.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (_autoStop && _animating)
        {
            _timePlaying += Time.deltaTime;

            // Strict comparison: with _duration 1, Stop fires on the first frame where the
            // accumulated time exceeds 1 second.
            if (_timePlaying > _duration)
            {
                Stop();
            }
        }
    }

    public void Play()
    {
        _animating = true;
        _timePlaying = 0F;
        if (!_useScaleTween)
        {
            if (_static != null)
            {
                _static.SetActive(false);
            }

            if (_animated != null)
            {
                _animated.SetActive(true);
            }

            // Only in swap mode, and only on the _animated hierarchy after it has been switched
            // on.
            if (_rewindOnPlay)
            {
                FCUtils.RewindParticleSystems(_animated);
                FCUtils.RewindSkeletonAnimations(_animated);
            }
        }
        else
        {
            if (_vfx != null)
            {
                _vfx.SetActive(true);
            }
            Transform t = _transformToScale;
            // Falls back to this component's own transform when no target is assigned.
            if (t == null)
                t = transform;

            // The total punch time equals _duration split across the loops, for example 1s with 4
            // loops gives 0.25s each. _scaleLoops must be above zero. A punch still running is
            // completed first, so the new one starts from the rest scale.
            if (_punch != null) _punch.Kill(true);
            _punch = t.DOPunchScale(new Vector3(_additionalScale, _additionalScale, _additionalScale), _duration/_scaleLoops).SetLoops(_scaleLoops);
        }
    }

    public void Stop()
    {
        _animating = false;

        // Scale mode has no objects to swap back; only _vfx is hidden below.
        if (!_useScaleTween)
        {
            if (_static != null)
            {
                _static.SetActive(true);
            }

            if (_animated != null)
            {
                _animated.SetActive(false);
            }

            
        }

        if (_vfx != null)
        {
            _vfx.SetActive(false);
        }

    }
}
