/*
 * Specialises the reel for 2D sprites: it sizes a mask and an input collider to the visible rows,
 * scrolls an optional skinned background with the reel, and places each symbol from ReelPosition
 * and its slot. Its CycleSymbol override chains consecutive tall-symbol segments to one owning
 * symbol, fills missing sprites with substitutes, and keeps _lastSymbol current for the base
 * class's tall-symbol checks. SetReelVFX switches anticipation effects from the first matching
 * spin configuration, and AnimateExpandedSymbols flies one animation copy to each visible row
 * unless a custom animator handles it.
 */
using System.Collections.Generic;

using DG.Tweening;

using ServerCore.Enum;

using UnityEngine;

using Debug = UnityEngine.Debug;

public sealed class ReelController2D : ReelController
{
    [SerializeField] private ReelMask _reelMask;
    [SerializeField] private ScrollingSprite _bg;

    public ScrollingSprite _scrollingBg => _bg;

    /// <summary>
    /// Puts the reel object on the symbols layer after the base placement.
    /// </summary>
    public override void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
    {
        base.Init(id, reelsConfig, parent, reelWidth, reelPadding);
        gameObject.layer = LayerMask.NameToLayer(Layers.symbols);
    }

    public override void ResetMask()
    {
        _reelMask.ResetMask();
    }

    public override void OnMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        base.OnMachineLoad(themeConfig);

        // Mask and collider heights cover only the visible rows; the mask adds the theme's extra
        // margins and, when _maskIncludesPadding is set, the reel padding to its width.
        float totalHeightOfSymbols = _symbolDistance * _numSymbolsVisible;
        float maskWidth = _reelWidth + themeConfig._extraReelMask.x + (_maskIncludesPadding ? themeConfig._ReelPadding : 0);
        _reelMask.CreateMask(maskWidth, totalHeightOfSymbols + themeConfig._extraReelMask.y);

        _reelEditCollider.size = new Vector3(_reelWidth, totalHeightOfSymbols, 1);

        if (themeConfig._config._reelBg != null)
        {
            _bg.ApplySkin(themeConfig._config._reelBg, themeConfig._config._reelBgFS);
            _bg.Show();
            _bg.Setup();
        }
        else
        {
            _bg.Hide();
        }
    }

    /// <summary>
    /// Runs on each spin reset and shows every visible symbol again.
    /// </summary>
    protected override void OnResetForSpin()
    {
        base.OnResetForSpin();

        for (int i = 0; i < _numSymbolsVisible; i++)
        {
            _symbolsVisible[i].ShowSymbol();
        }
    }

    protected override ReelSymbol CycleSymbol(SymbolSpriteData data)
    {
        var symbol = base.CycleSymbol(data);
        // Uses the symbol's stored sprite data rather than the argument, since the base may have
        // replaced it.
        data = symbol._SpriteData;
        var symbol2D = symbol as ReelSymbol2D;
        ReelSymbol2D lastSymbol = _lastSymbol as ReelSymbol2D;
        // Segments attach to the previous symbol's owner, or to the previous symbol itself when it
        // has none, so a whole tall group shares one owner.
        ReelSymbol2D lastSymbolTallOwner = lastSymbol._AttachedTallSymbolOwner ?? lastSymbol;

        bool isTall = false;
        if (lastSymbolTallOwner._TallPos > -1 && symbol2D._TallPos > 0)
        {
            lastSymbolTallOwner._TallSymbolRefs.Add(symbol2D);
            symbol2D.SetTallSymbolOwner(lastSymbolTallOwner);
            isTall = true;
        }

        // Updating _lastSymbol here lets the base class compare the next incoming data against
        // this symbol.
        _lastSymbol = symbol as ReelSymbol2D;

        if (symbol2D.IsMissingSprite())
        {
            // A missing sprite is substituted unless the symbol is a chained tall segment with
            // _TallPosX of 0.
            if (!isTall || symbol2D._TallPosX > 0)
            {
                symbol2D.SetSubstituteSymbol(_scmm.GetRandomSubstituteSprite());
            }
        }

        symbol2D.CreateComet(data);

        return symbol;
    }

    /// <summary>
    /// Picks the first non-null configuration that has no reel VFX of its own, is not a Normal spin
    /// type and has _reelEffect set, then applies its anticipation flags; with no match the effects
    /// are left as they are.
    /// </summary>
    public override void SetReelVFX(List<ReelSpinVFXConfiguration> vfxList)
    {
        base.SetReelVFX(vfxList);

        ReelSpinVFXConfiguration config = null;
        for (int i = 0; i < vfxList.Count; i++)
        {
            var vfx = vfxList[i];

            if (vfx != null)
            {
                if (vfx.HasReelVFX)
                {
                    continue;
                }

                if (vfx._type != ReelSpinType.Normal && vfx._reelEffect)
                {
                    config = vfx;
                    break;
                }
            }
            else
            {
                Debug.LogError($"What the hell! Reel VFX null in {_reelId}");
            }
        }

        if (config != null && _anticipationEffect != null)
        {
            _anticipationEffect.SetActive(config._anticipationOn);

            if (_anticipationEffectSecondary != null)
            {
                _anticipationEffectSecondary.SetActive(config._anticipationSecondaryOn);
            }
        }
    }

    /// <summary>
    /// Pools are destroyed after the base has destroyed this reel's symbols.
    /// </summary>
    public override void OnMachineDisable()
    {
        base.OnMachineDisable();
        SymbolPoolManager.DestroyPools();
    }

    protected override void UpdateReelBackground(float distance)
    {
        base.UpdateReelBackground(distance);

        // Scrolls only once the background has been set up.
        if (_bg._isSetup)
        {
            _bg.ScrollBg(distance);
        }
    }

    protected override void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
    {
        base.UpdateSymbolPosition(symbol, posMod);
        var reelSymbol2D = symbol as ReelSymbol2D;
        // Y grows with the slot index and falls as ReelPosition rises; with distance 2, centre
        // offset 2 and rest position, index 0 gives -4 + 1 = -3 and index 4 gives 5. The second
        // argument gives each higher slot a value 0.01 lower.
        float posY = -ReelPosition + posMod * _symbolDistance + _symbolDistanceHalf;
        reelSymbol2D.UpdatePosition(posY, posMod * -0.01f);
    }

    public void AnimateExpandedSymbols(ReelSymbol symbol, Vector3 startPos, SymbolAnimation animPrefab,
        float expandTime, IExpandingSymbolsAnimator animator, int expandingIndex)
    {
        // A supplied animator takes over entirely; otherwise one copy of the prefab per visible
        // row flies from startPos to that row over expandTime.
        if (animator != null)
        {
            animator.Animate(this, symbol, animPrefab, startPos, expandTime, expandingIndex);
            return;
        }

        if (animPrefab == null)
        {
            Debug.LogError("Animation is null");
            return;
        }

        for (int i = 0; i < _numSymbolsVisible; i++)
        {
            SymbolAnimation dummy = Instantiate(animPrefab);
            dummy._t.position = startPos;
            dummy._t.localScale = Vector3.one;

            if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
            {
                dummy.PlaySpecialAnimation1();
            }

            HelperMethods.ChangeLayersRecursively(dummy._t, Layers.symbols);
            var symbol2D = _symbolsVisible[i] as ReelSymbol2D;
            symbol2D.SetExpandAnimation(dummy, symbol._SymbolValue);

            // Each copy ends offset by -100 on z from its row; symbol2D is declared inside the
            // loop, so each completion callback acts on its own row.
            dummy._t.DOMove(symbol2D.transform.position + new Vector3(0, 0, -100f), expandTime)
                .SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    symbol2D.HideAnimationAfterExpandAnimationSet();

                    if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
                    {
                        dummy.MakeStatic();
                    }

                    // Hide substitute animation shown during expanding
                    if (symbol2D._substituteAnimation != null)
                    {
                        symbol2D._substituteAnimation.gameObject.SetActive(false);
                    }
                });
        }
    }
}
