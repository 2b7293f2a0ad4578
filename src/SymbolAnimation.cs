using UnityEngine;

/// <summary>
/// The animated art of a symbol.
/// </summary>
public class SymbolAnimation : MonoBehaviour
{
    /// <summary>
    /// Spine animations under the symbol's animation that are tinted together.
    /// </summary>
    [System.Serializable]
    public class AnimChildren
    {
        public System.Collections.Generic.List<Spine.Unity.SkeletonAnimation> _animations = new System.Collections.Generic.List<Spine.Unity.SkeletonAnimation>();

        /// <summary>
        /// Takes the animations under root (none for no root).
        /// </summary>
        public void Init(GameObject root)
        {
            if (root != null)
            {
                _animations.AddRange(root.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true));
            }
        }

        public void Clear()
        {
            _animations.Clear();
        }
    }

    /// <summary>
    /// The art is given to a reel symbol (a skin chooses its parts then).
    /// </summary>
    public event System.Action<SymbolAnimation, ReelSymbol> OnAttach;
    public event System.Action<SymbolAnimation, ReelSymbol, PaylineController.PaylineAnimationState> OnPlay;
    public event System.Action<SymbolAnimation, ReelSymbol, PaylineController.PaylineAnimationState> OnPlaySpecial;
    public event System.Action<SymbolAnimation, SymbolValue> OnPaytableCreate;

    /// <summary>
    /// The animation shown while the symbol plays, with its masks and its special animations.
    /// </summary>
    public GameObject _animatedGameObject;
    public AnimChildren _animatedChildren;
    public FCSymbolMask _mask;
    public GameObject _specialAnimatedGameObject;
    public FCSymbolMask _specialAnimationMask;
    public GameObject _specialAnimatedGameObject2;
    public FCSymbolMask _specialAnimationMask2;

    public AnimChildren _special1AnimatedChildren;
    public AnimChildren _special2AnimatedChildren;

    /// <summary>
    /// Shown over the symbol while it is darkened.
    /// </summary>
    public GameObject _reelTint;

    /// <summary>
    /// The symbol is darkened (not part of the wins shown).
    /// </summary>
    [HideInInspector]
    public bool _darkened;

    /// <summary>
    /// The renderer holding the still frame of the animation.
    /// </summary>
    public SpriteRenderer _staticAnimationSR;

    /// <summary>
    /// The reel symbol shows this art now.
    /// </summary>
    public void Attach(ReelSymbol symbol)
    {
        if (OnAttach != null)
        {
            OnAttach(this, symbol);
        }
    }

    public Transform _t
    {
        get { return transform; }
    }

    /// <summary>
    /// The special animation plays over the art, so the still frame is hidden meanwhile.
    /// </summary>
    public void PlaySpecialAnimation1()
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
    }

    /// <summary>
    /// The still frame is drawn with the material.
    /// </summary>
    public void SetStaticMaterial(Material material)
    {
        if (_staticAnimationSR != null)
        {
            _staticAnimationSR.sharedMaterial = material;
        }
    }

    /// <summary>
    /// Stops on the still frame.
    /// </summary>
    public void MakeStatic()
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, true);
    }

    /// <summary>
    /// The camera an off-screen copy of the animation is seen through: the reels' camera, or the
    /// symbols' one (a tall symbol reaching out of the reels' window).
    /// </summary>
    public enum UsedCamera
    {
        Reels,
        Symbols,
    }

    [HideInInspector]
    public UsedCamera _usedCamera;

    /// <summary>
    /// Played again from its start on each round of looping wins, not only on the first.
    /// </summary>
    public bool _rewindOnEachPulse;

    /// <summary>
    /// Plays the animation for the reel symbol's win: it shows in place of the still frame (a skin
    /// then picks its parts).
    /// </summary>
    public void Play(ReelSymbol reelSymbol, PaylineController.PaylineAnimationState state)
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
        FCUtils.SafeSetStatus(_animatedGameObject, true);
        if (OnPlay != null)
        {
            OnPlay(this, reelSymbol, state);
        }
    }

    /// <summary>
    /// The special animations play from their start over the art.
    /// </summary>
    public void PlaySpecialAnimation1(ReelSymbol reelSymbol, PaylineController.PaylineAnimationState state)
    {
        PlaySpecialAnimation1();
        FCUtils.SafeSetStatus(_specialAnimatedGameObject, true);
        RewindChildren(_special1AnimatedChildren);
        if (OnPlaySpecial != null)
        {
            OnPlaySpecial(this, reelSymbol, state);
        }
    }

    public void PlaySpecialAnimation2(ReelSymbol reelSymbol, PaylineController.PaylineAnimationState state, int reelId)
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
        FCUtils.SafeSetStatus(_specialAnimatedGameObject2, true);
        RewindChildren(_special2AnimatedChildren);
        if (OnPlaySpecial != null)
        {
            OnPlaySpecial(this, reelSymbol, state);
        }
    }

    /// <summary>
    /// The animation plays on the symbol's own cell (a piece of a tall symbol).
    /// </summary>
    public void PlaySmallAnim()
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
        Rewind();
    }

    /// <summary>
    /// Back to the start of the animation.
    /// </summary>
    public void Rewind()
    {
        FCUtils.RewindSkeletonAnimations(gameObject);
        FCUtils.RewindParticleSystems(gameObject);
    }

    private static void RewindChildren(AnimChildren children)
    {
        if (children == null)
        {
            return;
        }
        foreach (Spine.Unity.SkeletonAnimation animation in children._animations)
        {
            FCUtils.RewindSkeletonAnimations(animation.gameObject);
        }
    }
}
