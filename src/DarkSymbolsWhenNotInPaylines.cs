/*
 * Dims every visible reel symbol while payline results are shown and restores the symbols when the
 * next spin resets. Darkening goes through ForEachSymbol. 2D symbols get their main and expanding
 * animations dimmed through the reel tint, a dark static material or both, plus optional vertex
 * tints on special animated children; 3D symbols are turned off. Reset undoes this for 2D symbols
 * only. Animations that go back to the symbol pool while still darkened are force-reset, and
 * OnDarken and OnRestore fire after each pass.
 */
using FC;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DarkSymbolsWhenNotInPaylines : MonoBehaviour
{
    public Material _darkMaterial;
    public Material _defaultMaterial;
    public bool _useReelTintAndMaterial;

    [Header("Other Darkened Animations")]
    public bool _darkenSpecial2;
    public Color _special2TintColor;
    public List<ExtraSymbolData> _extraData = new List<ExtraSymbolData>();

    private SlotMachine _slotMachine;

    public event Action OnDarken;
    public event Action OnRestore;

    private void Awake()
    {
        // Cached in Awake, so SlotMachine.instance must already exist when this component wakes.
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnShowPaylineResults += OnShowPaylineResults;
        _slotMachine.OnResetForSpin += OnResetForSpin;

        SymbolPoolManager.OnReturnToPool += OnReturnToPool;
    }

    private void OnDestroy()
    {
        _slotMachine.OnShowPaylineResults -= OnShowPaylineResults;
        _slotMachine.OnResetForSpin -= OnResetForSpin;

        SymbolPoolManager.OnReturnToPool -= OnReturnToPool;
    }

    private void OnShowPaylineResults()
    {
        // With no payline results nothing is darkened and OnDarken is not raised.
        if (_slotMachine._model._currentPaylineResults.Count == 0)
        {
            return;
        }

        ForEachSymbol(DarkenSymbol);

        if (OnDarken != null)
        {
            OnDarken();
        }
    }

    private void OnResetForSpin()
    {
        ForEachSymbol(ResetSymbol);

        if (OnRestore != null)
        {
            OnRestore();
        }
    }

    private void ForEachSymbol(Action<ReelSymbol> action)
    {
        for (int r = 0; r < ReelManagerView.instance._NumReels; r++)
        {
            ReelSymbol[] syms = ReelManagerView.instance.GetSymbols(r, true);

            // Reels that return no symbol array are skipped.
            if (syms != null)
            {
                for (int i = 0, n = syms.Length; i < n; i++)
                {
                    if (action != null)
                    {
                        action(syms[i]);
                    }
                }
            }
        }
    }

    public void DarkenSymbol(ReelSymbol sym)
    {
        var sym2d = sym as ReelSymbol2D;

        if (sym2d != null)
        {
            DarkenSymbol2D(sym2d);
            return;
        }

        var sym3d = sym as ReelSymbol3D;

        if (sym3d != null)
        {
            sym3d.TurnOff(false);
        }
    }

    private void DarkenSymbol2D(ReelSymbol2D sym2d)
    {
        sym2d._darkened = true;

        DarkenSymbolAnimation(sym2d._SymbolValue, sym2d._symbolAnimation);
        DarkenSymbolAnimation(sym2d._SymbolValue, sym2d._expandingSymbolAnimation);
    }

    private void DarkenSymbolAnimation(SymbolValue symbol, SymbolAnimation anim)
    {
        if (anim == null)
        {
            return;
        }

        anim._darkened = true;

        anim._reelTint.SafeSetStatus(true);

        // The material is swapped when the animation has no reel tint, or when both tint and
        // material are requested.
        if (anim._reelTint == null || _useReelTintAndMaterial)
        {
            anim.SetStaticMaterial(_darkMaterial);
        }

        if (_darkenSpecial2)
        {
            DarkenAnimatedChildren(anim._special2AnimatedChildren, _special2TintColor);
        }

        // Only entries for this symbol apply, and each matching entry tints again, so with
        // duplicates the last one's color stays.
        foreach (var data in _extraData)
        {
            if (data._symbol != symbol)
            {
                continue;
            }

            if (data._darkenSpecial1)
            {
                DarkenAnimatedChildren(anim._special1AnimatedChildren, data._special1TintColor);
            }
        }
    }

    /// <summary>
    /// Only 2D symbols are handled; a 3D symbol passed here is left as it is.
    /// </summary>
    public void ResetSymbol(ReelSymbol sym)
    {
        var sym2d = sym as ReelSymbol2D;

        if (sym2d != null)
        {
            ResetSymbol2D(sym2d);
            return;
        }
    }

    private void ResetSymbol2D(ReelSymbol2D sym2d)
    {
        sym2d._darkened = false;

        ResetSymbolAnimation(sym2d._SymbolValue, sym2d._symbolAnimation);
        ResetSymbolAnimation(sym2d._SymbolValue, sym2d._expandingSymbolAnimation);
    }

    private void ResetSymbolAnimation(
        SymbolValue symbol,
        SymbolAnimation anim,
        bool forceReset = false)
    {
        if (anim == null)
        {
            return;
        }

        anim._darkened = false;

        anim._reelTint.SafeSetStatus(false);

        if (anim._reelTint == null || _useReelTintAndMaterial)
        {
            anim.SetStaticMaterial(_defaultMaterial);
        }

        if (_darkenSpecial2)
        {
            ResetAnimatedChildren(anim._special2AnimatedChildren);
        }

        foreach (var data in _extraData)
        {
            // forceReset ignores the symbol match, so every entry with special1 darkening resets
            // those children; the pool path uses this because it passes SymbolValue.None.
            if (!forceReset && data._symbol != symbol)
            {
                continue;
            }

            if (data._darkenSpecial1)
            {
                ResetAnimatedChildren(anim._special1AnimatedChildren);
            }
        }
    }

    public void DarkenAnimatedChildren(SymbolAnimation.AnimChildren animChildren, Color color)
    {
        if (animChildren == null)
        {
            return;
        }

        foreach (var anim in animChildren._animations)
        {
            anim.overrideVertexColor = true;
            anim.vertexColor = color;
        }
    }

    public void ResetAnimatedChildren(SymbolAnimation.AnimChildren animChildren)
    {
        if (animChildren == null)
        {
            return;
        }

        foreach (var anim in animChildren._animations)
        {
            anim.overrideVertexColor = false;
            // White is the neutral vertex color once the override is off.
            anim.vertexColor = Color.white;
        }
    }

    public void OnReturnToPool(SymbolAnimation animation)
    {
        // Only darkened animations are reset, so undimmed ones skip the material and tint work on
        // every pool return.
        if (animation._darkened)
        {
            ResetSymbolAnimation(SymbolValue.None, animation, true);
        }
    }

    [System.Serializable]
    public class ExtraSymbolData
    {
        public SymbolValue _symbol;
        public bool _darkenSpecial1;
        public Color _special1TintColor;
    }
}
