using DG.Tweening;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Flies one marked symbol from its reel spot to the bar target after the Spine animation fires an
/// event, then destroys itself.
/// </summary>
public class CustomBonusFromSymbolsAnimator : MonoBehaviour {
    public SkeletonAnimation _anim;
    Transform _t;
    Vector3 _finalPos;
    float _animTime;
    ReelSymbol _symbol; //this is used to be able to set symbols visible/invisible so they can appear falling down from the reels

    private void Start() {
        _t = transform;
        Spine.AnimationState animationState = _anim.state;
        // Every Spine event re-shows the reel symbol and starts a new move tween, so the animation
        // should fire one event only.
        animationState.Event += (state, trackIndex, e) => {
            if (_symbol != null) _symbol.ShowSymbol();
            Animate();
        };
    }

    /// <summary>
    /// Must be called before the Spine event fires, or the tween targets a zero position with zero
    /// time.
    /// </summary>
    public void SetAnimationValues(Vector3 finalPos, float animTime, ReelSymbol symbol) {
        _finalPos = finalPos;
        _animTime = animTime;
        _symbol = symbol;
    }

    void Animate() {
        _t.DOMove(_finalPos, _animTime)
            .OnComplete(()=> {
            Destroy(gameObject);
        });
    }
}
