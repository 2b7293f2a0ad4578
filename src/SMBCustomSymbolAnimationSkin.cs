/*
 * Picks which child visuals of a reel symbol are shown and points the sibling SymbolAnimation at
 * them, based on the skin that SymbolAnimationSkinOverrides returns for a symbol value and _tag.
 * Awake hooks four SymbolAnimation events, and each handler calls ApplySkin with its own playing,
 * paytable and special mode; all handlers except the paytable one also remember the ReelSymbol.
 * ApplySkin activates the groups whose _name occurs in the skin name, deactivates the rest, and
 * fills the SymbolAnimation's static, animated, mask and special fields. SetDirty only raises a
 * flag, so the reapply runs in the next Update as a non-playing pass with the last remembered
 * symbol.
 */
using System;
using System.Linq;
using UnityEngine;

public class SMBCustomSymbolAnimationSkin : MonoBehaviour
{
    [Serializable]
    public class AnimationsGroup
    {
        public string _name;
        public GameObject _root;
        public SpriteRenderer _static;
        public GameObject _animation;
        public FCSymbolMask _animationMask;
        public SpriteRenderer _heroStatic;
        public GameObject _heroAnimation;
        public FCSymbolMask _heroAnimationMask;
        public GameObject _heroLandingAnimation;
        public FCSymbolMask _heroLandingMask;
        public GameObject _specialAnimation;
        public FCSymbolMask _specialAnimationMask;
    }


    public AnimationsGroup[] _animationGroups;

    /// <summary>
    /// Passed with every skin lookup, so the same symbol value can resolve to a different skin for
    /// each tag.
    /// </summary>
    public string _tag = string.Empty;
    /// <summary>
    /// Fallback value used only on the paytable path, when the requested symbol value has no skin.
    /// </summary>
    public SymbolValue _paytableSymbolValue = SymbolValue.Mid7;

    private ReelSymbol _symbol;
    private SymbolAnimation _symbolAnimation;
    /// <summary>
    /// Set by SetDirty and cleared by Update, so several SetDirty calls within one frame cause a
    /// single reapply.
    /// </summary>
    private bool _dirty;
    /// <summary>
    /// Special mode of the last ApplySkin call, reused by the deferred reapply in Update.
    /// </summary>
    private bool _isSpecial;

    public void SetDirty()
    {
        _dirty = true;
    }

    void Awake()
    {
        _symbolAnimation = GetComponent<SymbolAnimation>();

        // Without a SymbolAnimation on the same object the component stays inert. The handlers are
        // removed again in OnDestroy so the event source no longer calls into the destroyed
        // component.
        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach += OnAttach;
            _symbolAnimation.OnPlay += OnPlay;
            _symbolAnimation.OnPlaySpecial += OnPlaySpecial;
            _symbolAnimation.OnPaytableCreate += OnPaytableCreate;
        }
    }

    void OnDestroy()
    {
        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach -= OnAttach;
            _symbolAnimation.OnPlay -= OnPlay;
            _symbolAnimation.OnPlaySpecial -= OnPlaySpecial;
            _symbolAnimation.OnPaytableCreate -= OnPaytableCreate;
        }
    }

    void Update()
    {
        if (_dirty)
        {
            _dirty = false;

            // There is nothing to reapply until a reel handler has stored a symbol, and paytable
            // creation never stores one. The reapply always passes playing false, so it turns the
            // static sprite on.
            if (_symbol != null)
            {
                ApplySkin(_symbolAnimation, _symbol._SymbolValue, false, false, _isSpecial);
            }
        }
    }

    // called for all-symbols after reset
    void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
        _symbol = symbol;
        ApplySkin(anim, symbol._SymbolValue, false, false);
    }

    // called for hero-symbols when ready to spin, and for all-symbols after spin
    void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
    {
        _symbol = symbol;
        ApplySkin(anim, symbol._SymbolValue, true, false);
    }

    void OnPlaySpecial(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
    {
        _symbol = symbol;
        ApplySkin(anim, symbol._SymbolValue, true, false, true);
    }

    // called by the paytable
    void OnPaytableCreate(SymbolAnimation anim, SymbolValue sv)
    {
        // The paytable passes a bare SymbolValue, so _symbol is left alone and a later dirty
        // update still uses the reel symbol.
        ApplySkin(anim, sv, false, true);
    }

    void ApplySkin(SymbolAnimation anim, SymbolValue symbolValue, bool playing, bool paytable, bool special = false)
    {
        // Stored before the lookup so that Update reapplies in the same mode even when this call
        // returns early.
        _isSpecial = special;

        var skin = GetSkin(symbolValue, _tag);

        if (skin == null)
        {
            // Only the paytable falls back to _paytableSymbolValue; a symbol still without a skin
            // logs an error and keeps its previous setup.
            if (paytable)
            {
                skin = GetSkin(_paytableSymbolValue, _tag);
            }
            if (skin == null)
            {
                FC.Debug.LogErrorFormat("Skin is null for {0}", symbolValue);
                return;
            }
        }

        // The loop visits every group, so each non-matching group is switched off. If several
        // group names occur in the skin name, each of those groups is activated and the last one
        // decides the SymbolAnimation fields.
        bool skinFound = false;

        for (int i = 0, n = _animationGroups.Length; i < n; i++)
        {
            var group = _animationGroups[i];

            if (skin._name.Contains(group._name))            // use contains to ignore legendary variants
            {
                group._root.SetActive(true);

                SpriteRenderer s = null;
                GameObject g = null;
                FCSymbolMask m = null;
                GameObject hal = null;
                FCSymbolMask halm = null;

                // Skin names ending in "r" use the hero set and hide the plain static sprite and
                // animation. Other names use the plain set and hide every hero object as well as
                // the special animation.
                if (skin._name.EndsWith("r"))
                {
                    s = group._heroStatic;
                    g = group._heroAnimation;
                    m = group._heroAnimationMask;
                    hal = group._heroLandingAnimation;
                    halm = group._heroLandingMask;

                    if (group._static != null)
                        group._static.gameObject.SetActive(false);

                    if (group._animation != null)
                        group._animation.gameObject.SetActive(false);
                }
                else
                {
                    s = group._static;
                    g = group._animation;
                    m = group._animationMask;

                    if (group._heroStatic != null)
                        group._heroStatic.gameObject.SetActive(false);

                    if (group._heroAnimation != null)
                        group._heroAnimation.gameObject.SetActive(false);

                    if (group._heroAnimationMask != null)
                        group._heroAnimationMask.gameObject.SetActive(false);

                    if (group._heroLandingAnimation != null)
                        group._heroLandingAnimation.gameObject.SetActive(false);

                    if (group._specialAnimation != null)
                        group._specialAnimation.gameObject.SetActive(false);
                }

                anim._staticAnimationSR = s;

                // When the group has no animation object, the static sprite's GameObject serves as
                // the animated object.
                if (g != null)
                {
                    anim._animatedGameObject = g;
                }
                else
                {
                    anim._animatedGameObject = s.gameObject;
                }

                // The existing children container is cleared and reused rather than replaced, so
                // the same instance stays on anim.
                if (anim._animatedChildren == null)
                {
                    anim._animatedChildren = new SymbolAnimation.AnimChildren();
                }
                else
                {
                    anim._animatedChildren.Clear();
                }

                anim._animatedChildren.Init(g);

                anim._mask = m;

                anim._specialAnimatedGameObject = group._specialAnimation;
                anim._specialAnimationMask = group._specialAnimationMask;
                anim._specialAnimatedGameObject2 = hal;
                anim._specialAnimationMask2 = halm;

                // The second special slot holds the hero landing animation, which is set only for
                // hero skins. Its children are rebuilt only when that animation exists.
                if (hal != null)
                {
                    if (anim._special2AnimatedChildren == null)
                    {
                        anim._special2AnimatedChildren = new SymbolAnimation.AnimChildren();
                    }
                    else
                    {
                        anim._special2AnimatedChildren.Clear();
                    }

                    anim._special2AnimatedChildren.Init(hal);
                }

                // A playing pass shows either the special animation or the normal animation and
                // hides the static sprite. A non-playing pass only turns the static sprite on.
                if (playing)
                {
                    if (special)
                    {
                        group._specialAnimation.SetActive(true);
                        s.gameObject.SetActive(false);
                        g.SetActive(false);
                    }
                    else
                    {
                        g.SetActive(true);
                        s.gameObject.SetActive(false);
                    }
                }
                else
                {
                    s.gameObject.SetActive(true);
                }

                skinFound = true;
            }
            else
            {
                group._root.SetActive(false);
            }
        }

        // Reached when a skin exists but no group name occurs in it; by then the loop has switched
        // off every group root.
        if (!skinFound)
        {
            FC.Debug.LogErrorFormat("Skin not set {0}", skin._name);
        }
    }

    private SymbolAnimationSkinOverrides.SkinSettings GetSkin(SymbolValue val, string tag)
    {
        // A missing overrides instance yields null, which ApplySkin logs as a missing skin.
        if (SymbolAnimationSkinOverrides.instance == null)
            return null;

        return SymbolAnimationSkinOverrides.instance.GetSkin(val, tag);
    }
}
