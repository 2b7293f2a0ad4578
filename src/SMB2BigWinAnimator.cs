/*
 * Drives a big-win presentation through the BigWinAnimator steps In, Idle and Out, with OnSkip
 * able to cut the wait. In sets up the scale, count-up text colour, particle effects, an optional
 * black overlay and a hidden collect button that fades in when BigWinText reports the score
 * animation stopped. Idle queues the title's Spine idle sequence plus the idle of each extra
 * animation, and Out waits, plays out-animations and removes the overlay. _skipped and _hiding are
 * shared between Out and OnSkip, so a skip only shortens Out's wait and is ignored once hiding has
 * begun.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Spine;
using DG.Tweening;
using Spine.Unity;

public class SMB2BigWinAnimator : BigWinAnimator
{
    /// <summary>
    /// Clip names for one extra Spine skeleton; this class plays _idle on loop in Idle and _out in
    /// Out, and does not use _in.
    /// </summary>
    [System.Serializable]
    public class SpineAnimationSetup
    {
        public SkeletonAnimation _animation;
        public string _in;
        public string _idle;
        public string _out;
    }


    [SerializeField] private BigWinTextTitle _title;
    [SerializeField] private float _hideDelay = 2f;
    [SerializeField] private string[] _idleAnimNames;
	[SerializeField] private float _spineAnimTime;
    [SerializeField] private TextBoxProxy _countUp;
    [SerializeField] private ParticleSystem[] _fx;
    [SerializeField] private bool _useBlackLayer;
    [SerializeField] private float _idleAnimExtendTime;
    [SerializeField] private CanvasGroup _collectButton;
    private bool _skipped = false;
    private bool _hiding = false;
    [SerializeField] private float _blackLayerAlpha = 0.88F;

    /// <summary>
    /// -1 disables extension; otherwise the clip at this index loops and the next clip is queued
    /// with _idleAnimExtendTime as its delay.
    /// </summary>
    [SerializeField] private int _idleAnimIndexToExtend = -1;
    [SerializeField] private float _tabletSizeAdjustment = 1f;
    [SerializeField] private List<SpineAnimationSetup> _extraAnimations = new List<SpineAnimationSetup>();

    [SerializeField] private bool _fadeWinAreaText = true;

    /// <summary>
    /// Re-enables and rewinds each extra skeleton whenever this object is enabled, skipping entries
    /// with no animation assigned.
    /// </summary>
    void OnEnable()
    {
        int count = _extraAnimations.Count;
        for (int i = 0; i < count; i++)
        {
            SpineAnimationSetup setup = _extraAnimations[i];
            if (setup._animation != null)
            {
                FCUtils.SafeSetStatus(setup._animation, true);
                FCUtils.RewindSkeletonAnimations(setup._animation.gameObject);
            }
        }
    }
    
    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
    {
        // Multiplies rather than sets, so the result depends on the scale bigWinT already has; a
        // factor of 1.2 turns scale 1 into 1.2.
        if (!Brain._widescreen)
        {
            bigWinT.localScale *= _tabletSizeAdjustment;
        }

        if (_collectButton != null)
        {
            BigWinText bigWin = Core.Get<BigWinText>();
            if (bigWin != null)
            {
                // Subscribed here and removed in Out; the button stays at alpha 0 until that event
                // fires or OnSkip fades it in.
                bigWin.OnStopScoreAnimation += OnStopScoreAnimation;
            }
            _collectButton.alpha = 0F;
        }

        _countUp.color = Color.white;
        ShowFX();

        if (_useBlackLayer)
        {
            UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 0, 0, _blackLayerAlpha);
            UiManager.instance.SetBlackLayerOrder("Default", 0);
        }
        yield break;
    }

    void OnStopScoreAnimation()
    {
        if (_collectButton != null)
        {
            _collectButton.DOFade(1F, 0.3F);
        }
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
    {
        // Each clip is queued on track 0 after the previous one, and by default only the last
        // loops. With three names and _idleAnimIndexToExtend 0: clip 0 loops, clip 1 is queued
        // with delay _idleAnimExtendTime, and clip 2 loops as the last.
        if (_idleAnimNames != null && _idleAnimNames.Length > 0)
        {
            var length = _idleAnimNames.Length;
            for (int i = 0; i < length; i++)
            {
                var loop = i == length - 1;
                var delay = 0F;

                if (_idleAnimIndexToExtend != -1)
                {
                    if (i == _idleAnimIndexToExtend)
                    {
                        loop = true;
                    }

                    if (i == _idleAnimIndexToExtend + 1)
                    {
                        delay = _idleAnimExtendTime;
                    }
                }

                _title.GetSpineAnimation().state.AddAnimation(0, _idleAnimNames[i], loop, delay);
            }
        }

        for (int i = 0, count = _extraAnimations.Count; i < count; i++)
        {
            SpineAnimationSetup anim = _extraAnimations[i];
            if (anim._animation != null)
            {
                anim._animation.state.AddAnimation(0, anim._idle, true, 0);
            }
        }

        // Hides the last-win text instantly while the big win shows; Out fades it back over 0.3
        // seconds.
        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(0F, 0F, false);
        }

        yield break;
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        _hiding = true;
        HideFX();

        if (_collectButton != null)
        {
            _collectButton.DOFade(0F, 0.3F);
            BigWinText bigWin = Core.Get<BigWinText>();
            if (bigWin != null)
            {
                bigWin.OnStopScoreAnimation -= OnStopScoreAnimation;
            }
        }

        // Waits animTime plus _hideDelay seconds (3 + 2 gives 5), checking _skipped after each
        // frame so a skip ends the wait early.
        float endTime = Time.time + animTime + _hideDelay;
        while (Time.time < endTime)
        {
            yield return null;

            if (_skipped)
            {
                break;
            }
        }

        // After the wait, the title, extra skeletons, count-up text and overlay all hide; each out
        // clip is queued with _hideDelay as its delay after its tracks are cleared.
        _title.Hide(-1);

        int count = _extraAnimations.Count;
        for (int i = 0; i < count; i++)
        {
            SpineAnimationSetup anim = _extraAnimations[i];
            if (anim._animation != null)
            {
                anim._animation.state.ClearTracks();
                anim._animation.state.AddAnimation(0, anim._out, false, _hideDelay);
            }
        }

        _countUp.DOFade(0F, _spineAnimTime);

        if (_useBlackLayer)
        {
            UiManager.instance.RemoveBlackLayer(_spineAnimTime);
        }

        // Restoring the overlay order waits until the removal fade of _spineAnimTime has had its
        // time.
        yield return new WaitForSeconds(_spineAnimTime);

        if (_useBlackLayer)
        {
            UiManager.instance.RestoreBlackLayerOrder();
        }

        // Resetting both flags here lets the next big win be skipped again.
        _skipped = false;
        _hiding = false;

        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(1F, 0.3F, false);
        }
    }

    /// <summary>
    /// Ignored while hiding or after a first skip. Otherwise it shows the collect button quickly
    /// and, unless track 0 already plays the last idle name, jumps straight to that clip on loop,
    /// dropping queued entries.
    /// </summary>
    public override void OnSkip()
    {
        if (_skipped || _hiding) return;
        _skipped = true;

        if (_collectButton != null)
        {
            _collectButton.DOFade(1F, 0.1F);
        }

        if (_title == null)
        {
            FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: _title is null!");
            return;
        }

        SkeletonAnimation anim = _title.GetSpineAnimation();

        if (anim != null && anim.state != null)
        {
            if (_idleAnimNames == null || _idleAnimNames.Length == 0)
            {
                FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: _idleAnimNames is null or empty!");
                return;
            }

            if (anim.state.GetCurrent(0) == null)
            {
                FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: anim.state.GetCurrent(0) is null!");
                return;
            }

            if (anim.state.GetCurrent(0).animation.name != _idleAnimNames[_idleAnimNames.Length - 1])
            {
                anim.state.ClearTracks();
                anim.state.SetAnimation(0, _idleAnimNames[_idleAnimNames.Length - 1], true);
            }
        }
    }

    /// <summary>
    /// Activates every effect object and turns emission on in it and its children; HideFX only
    /// turns emission off and leaves the objects active.
    /// </summary>
    void ShowFX()
    {
        if (_fx != null)
        {
            foreach (var fx in _fx)
            {
                fx.gameObject.SetActive(true);

                ParticleSystem[] psx = fx.GetComponentsInChildren<ParticleSystem>();

                foreach (var p in psx)
                {
                    p.enableEmission = true;
                }
            }
        }
    }

    void HideFX()
    {
        if (_fx != null)
        {
            foreach (var fx in _fx)
            {
                ParticleSystem[] psx = fx.GetComponentsInChildren<ParticleSystem>();

                foreach (var p in psx)
                {
                    p.enableEmission = false;
                }
            }
        }
    }
}
