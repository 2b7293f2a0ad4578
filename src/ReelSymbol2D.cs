using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A symbol on a 2D reel: shows the art of its symbol under its root, links the pieces of a tall
/// symbol to their owner (the top piece) and trails a comet behind high symbols.
/// </summary>
public class ReelSymbol2D : ReelSymbol
{
    [SerializeField] private GameObject _comet;

    public List<ReelSymbol2D> _TallSymbolRefs = new List<ReelSymbol2D>();

    /// <summary>
    /// The animation of the symbol shown in place of a missing one, when it has one.
    /// </summary>
    public SymbolAnimation _substituteAnimation;

    private GameObject _art;
    private SymbolAnimation _expandAnimation;

    /// <summary>
    /// The symbol is shown dark (not part of the wins shown).
    /// </summary>
    public bool _darkened;

    /// <summary>
    /// The animation of the symbol's art, when its art is animated.
    /// </summary>
    public SymbolAnimation _symbolAnimation
    {
        get { return _art != null ? _art.GetComponent<SymbolAnimation>() : null; }
    }

    /// <summary>
    /// The expanding symbol's animation over this symbol, if any.
    /// </summary>
    public SymbolAnimation _expandingSymbolAnimation
    {
        get { return _expandAnimation; }
    }

    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        _TallPos = data != null ? data._tallSymbolPosition : -1;
        _TallSymbolHeight = data != null ? data._tallSymbolHeight : 0;
        ShowArt(data != null ? data._symbol : null);
    }

    public override void ClearData()
    {
        base.ClearData();
        ShowArt(null);
        _substituteAnimation = null;
        _AttachedTallSymbolOwner = null;
        _TallSymbolRefs.Clear();
        if (_expandAnimation != null)
        {
            Destroy(_expandAnimation.gameObject);
            _expandAnimation = null;
        }
    }

    private void ShowArt(Symbol symbol)
    {
        SymbolPoolManager.Return(_art);
        _art = symbol != null ? SymbolPoolManager.Get(symbol, _symbolRoot) : null;
        if (_symbolAnimation != null)
        {
            _symbolAnimation.Attach(this);
        }
    }

    /// <summary>
    /// A win's symbol plays its animation on a copy off-stage, which an off-screen camera shows
    /// over the symbol; a symbol without an animation keeps its still art.
    /// </summary>
    public override void PlaySymbolAnim(SymbolHighlight symbolHighlight, PaylineController.PaylineAnimationState state, float animTime = 0f, bool showFrame = true)
    {
        if (_SpriteData != null && _SpriteData.GetAnimationPrefab(-1) != null)
        {
            OffScreenCameras.instance.PlayAnimation(this, OffScreenCameras.AnimationSource.Normal, state);
        }
    }

    public bool IsMissingSprite()
    {
        return _art == null;
    }

    public void SetSubstituteSymbol(SymbolSpriteData data)
    {
        ShowArt(data._symbol);
        _substituteAnimation = _art != null ? _art.GetComponent<SymbolAnimation>() : null;
    }

    public void SetTallSymbolOwner(ReelSymbol2D owner)
    {
        _AttachedTallSymbolOwner = owner;
    }

    public void CreateComet(SymbolSpriteData data)
    {
        FCUtils.SafeSetStatus(_comet, data != null && Symbol.GetSymbolType(data._symbolValue) == SymbolType.High);
    }

    public void UpdatePosition(float y, float z)
    {
        transform.localPosition = new Vector3(0f, y, z);
    }

    /// <summary>
    /// The expanding symbol's animation flying to this symbol is kept here until the symbol is
    /// cleared.
    /// </summary>
    public void SetExpandAnimation(SymbolAnimation animation, SymbolValue value)
    {
        if (_expandAnimation != null)
        {
            Destroy(_expandAnimation.gameObject);
        }
        _expandAnimation = animation;
        _SymbolValue = value;
    }

    /// <summary>
    /// Once the expanding animation covers it, the symbol's own art is hidden.
    /// </summary>
    public void HideAnimationAfterExpandAnimationSet()
    {
        FCUtils.SafeSetStatus(_art, false);
    }
}
