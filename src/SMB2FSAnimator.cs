/*
 * Presents the free-spins intro through BigWinAnimator's In, Idle and Out, choosing between a
 * normal and a retrigger Spine skeleton. In picks retrigger when the slot machine reports more
 * free spins won and both retrigger in and hide clip names are set. It then enables the matching
 * skeleton, tells the title which hide clip to use and starts the in clip; the retrigger field
 * carries that choice to Idle and Out. Extra skeletons follow the same in, idle, out sequence, and
 * an optional black overlay is added in In and removed in Out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Spine;
using DG.Tweening;
using Spine.Unity;

public class SMB2FSAnimator : BigWinAnimator {
    [System.Serializable]
    public class SpineAnimationSetup
    {
        public SkeletonAnimation _animation;
        public string _in;
        public string _idle;
        public string _out;
    }

    [SerializeField] private SkeletonAnimation _anim;
    [SerializeField] private SkeletonAnimation _retriggerAnim;
    [SerializeField] private BigWinTextTitle _title;
    [SerializeField] private float _outAnimTime;
    [SerializeField] private string _inAnim;
    [SerializeField] private string _idleAnim;
    [SerializeField] private string _hideAnim;
    [SerializeField] private string _inRetriggerAnim;
    [SerializeField] private string _idleRetriggerAnim;
    [SerializeField] private string _hideRetriggerAnim;
    [SerializeField] private ParticleSystem[] _fx;
    [SerializeField] private CanvasGroup _startButton;
    [SerializeField] private bool _hideStartButtonOnRetrigger;
    [SerializeField] private bool _useBlackLayer;
    /// <summary>
    /// Set in In, read by Idle, Out and GetAnim, and cleared at the end of Out.
    /// </summary>
    private bool retrigger;
    [SerializeField] private float _blackLayerAlpha = 0.88F;

    [SerializeField] private List<SpineAnimationSetup> _extraAnimations = new List<SpineAnimationSetup>();
    
    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT) {
        retrigger = false;
        ShowFX();

        if (_startButton != null) {
            _startButton.alpha = 0F;
        }

        if (SlotMachine.instance.WonMoreFreeSpins() && 
            !string.IsNullOrEmpty(_hideRetriggerAnim) && 
            !string.IsNullOrEmpty(_inRetriggerAnim)) {

            // The skeleton swap only happens when a retrigger skeleton exists; without one, both
            // clip sets play on _anim.
            if (_retriggerAnim != null) {
                FCUtils.SafeSetStatus(_retriggerAnim, true);
                FCUtils.SafeSetStatus(_anim, false);
            }

            retrigger = true;
            _title._hideAnimName = _hideRetriggerAnim;
            // Clears the track before queuing, so with zero delay the retrigger in clip starts at
            // once.
            GetAnim(retrigger).state.ClearTracks();
            GetAnim(retrigger).state.AddAnimation(0, _inRetriggerAnim, false, 0);
        } else {
            if (_retriggerAnim != null) {
                FCUtils.SafeSetStatus(_anim, true);
                FCUtils.SafeSetStatus(_retriggerAnim, false);
            }

            _title._hideAnimName = _hideAnim;
            GetAnim(retrigger).state.SetAnimation(0, _inAnim, false);
        }

        int count = _extraAnimations.Count;
        for (int i = 0; i < count; i++)
        {
            SpineAnimationSetup anim = _extraAnimations[i];
            if (anim._animation != null)
            {
                anim._animation.state.ClearTracks();
                anim._animation.state.AddAnimation(0, anim._in, false, 0);
            }
        }

        if (_useBlackLayer)
        {
            UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 0, 0, _blackLayerAlpha);
            UiManager.instance.SetBlackLayerOrder("Default", 0);
        }

        yield break;
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked) {
        string animName = retrigger ? _idleRetriggerAnim : _idleAnim;
        // Queued on loop behind the in clip on track 0, so it starts once the in clip ends.
        GetAnim(retrigger).state.AddAnimation(0, animName, true, 0F);

        int count = _extraAnimations.Count;
        for (int i = 0; i < count; i++)
        {
            SpineAnimationSetup anim = _extraAnimations[i];
            if (anim._animation != null)
            {
                anim._animation.state.AddAnimation(0, anim._idle, true, 0);
            }
        }

        // With a retrigger and _hideStartButtonOnRetrigger set, the start button keeps the alpha 0
        // set in In; otherwise it fades in.
        if (retrigger && _hideStartButtonOnRetrigger) {

        }
        else if (_startButton != null) {
            _startButton.DOFade(1F, 0.3F);
        }

        yield break;
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime) {
        // Mirrors Idle: the fade-out only runs in the cases where Idle faded the button in.
        if (retrigger && _hideStartButtonOnRetrigger) {

        }
        else if (_startButton != null) {
            _startButton.DOFade(0F, 0.3F);
        }

        // The title, effects and extra skeletons stay up for animTime seconds before hiding
        // begins.
        yield return new WaitForSeconds(animTime);

        HideFX();
        _title.Hide();

        int count = _extraAnimations.Count;
        for (int i = 0; i < count; i++)
        {
            SpineAnimationSetup anim = _extraAnimations[i];
            if (anim._animation != null)
            {
                anim._animation.state.ClearTracks();
                anim._animation.state.AddAnimation(0, anim._out, false, 0);
            }
        }

        if (_useBlackLayer)
        {
            // The overlay fade and the following wait both use _outAnimTime, so the overlay order
            // is restored after the fade.
            UiManager.instance.RemoveBlackLayer(_outAnimTime);
        }
        
        yield return new WaitForSeconds(_outAnimTime);

        if (_useBlackLayer)
        {
            UiManager.instance.RestoreBlackLayerOrder();
        }

        retrigger = false;
    }
    
    void ShowFX() {
        if (_fx != null) {
            foreach (var fx in _fx) {
                fx.gameObject.SetActive(true);

                ParticleSystem[] psx = fx.GetComponentsInChildren<ParticleSystem>();

                foreach (var p in psx) {
                    p.enableEmission = true;
                }
            }
        }
    }

    void HideFX() {
        if (_fx != null) {
            foreach (var fx in _fx) {
                ParticleSystem[] psx = fx.GetComponentsInChildren<ParticleSystem>();

                foreach (var p in psx) {
                    p.enableEmission = false;
                }
            }
        }
    }

    /// <summary>
    /// Falls back to _anim when no retrigger skeleton is set, even for a retrigger.
    /// </summary>
    SkeletonAnimation GetAnim(bool retrigger) {
        if (retrigger && _retriggerAnim != null) {
            return _retriggerAnim;
        } else {
            return _anim;
        }
    }
}
