/*
 * Shows the Fairy Grove free-spin intro: Show parents the screen under the reels holder and starts
 * ShowCor, which first waits for a scatter animation chosen by the awarded spin count, then after
 * _startDelay turns on the background, the banner matching that count and the start VFX. The award
 * count comes from the current spin result summary, and each Entry in _banners ties one count to
 * both its banner root and its symbol animation prefab. Hide only clears _shown and Advance does
 * nothing, so nothing here switches the banners back off.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class StaticFreeSpinStartScreenFairyGrove : StaticFeatureStartScreen
{
    [Serializable]
    public class Entry
    {
        public int _freeSpins;
        public Transform _root;
        public Transform _animationPrefab;
    }

    public List<Entry> _banners = new List<Entry>();
    public Transform _background;
    public Transform _startVFX;
    public float _startDelay = 0.5f;

    SlotMachine _sm;

    public override void Show(bool autoDestroy = false)
    {
        _sm = SlotMachine.instance;

        _shown = true;

        // Local position, scale and rotation are reset after reparenting so the screen sits on the
        // reels holder's origin at unit scale.
        transform.parent = SlotMachine.instance._reelsHolder;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        StartCoroutine(ShowCor());
    }

    public IEnumerator ShowCor()
    {
        SpinResultSummary spinResult = _sm._model._currentSpinResultSummary;

        // Play the Fairy Grove FreeSpin symbol Animation
        yield return StartCoroutine(PlaySymbolsAnimations(spinResult._freeSpins));

        // Wait a moment before revealing the start screen
        yield return new WaitForSeconds(_startDelay);

        FCUtils.SafeSetStatus(_background, true);

        // Banners whose _freeSpins differs are switched off, so with entries for 10 and 20 and an
        // award of 20 only the 20 root stays visible.
        foreach (Entry en in _banners)
        {
            if (en._freeSpins == spinResult._freeSpins)
            {
                FCUtils.SafeSetStatus(en._root, true);
            }
            else
            {
                FCUtils.SafeSetStatus(en._root, false);
            }
        }

        FCUtils.SafeSetStatus(_startVFX, true);
    }

    public override void Hide()
    {
        _shown = false;
    }

    public void Advance()
    {
        // NOOP
    }

    /// <summary>
    /// Uses the first banner whose _freeSpins equals numFS (none: no animation), then scans reels
    /// left to right and each reel from its last symbol back for the first Hi_Scatter.
    /// </summary>
    IEnumerator PlaySymbolsAnimations(int numFS)
    {
        Transform animPrefab = null;
        foreach (Entry en in _banners)
        {
            if (en._freeSpins == numFS)
            {
                animPrefab = en._animationPrefab;
                break;
            }
        }

        // An award with no banner entry has no animation to play.
        if (animPrefab == null)
        {
            yield break;
        }

        ReelSymbol scatterSymbol = null;
        for (int i = 0, n = ReelManagerView.instance._NumReels; i < n; ++i)
        {
            bool symbolFound = false;
            ReelSymbol[] reel = ReelManagerView.instance.GetSymbols(i);
            for (int j = reel.Length - 1; j >= 0; --j)
            {
                ReelSymbol2D sym = reel[j] as ReelSymbol2D;
                if (sym._SymbolValue == SymbolValue.Hi_Scatter)
                {
                    scatterSymbol = sym;
                    symbolFound = true;
                    break;
                }
            }

            if (symbolFound)
            {
                break;
            }
        }

        ZENLANIX.Debug.LogError(scatterSymbol.name, scatterSymbol);

        Transform anim = FCUtils.InstantiateAsChild(animPrefab, scatterSymbol._SymbolRoot);
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this loop
        // yields each frame until the spawned animation instance is destroyed.
        while (anim != null)
        {
            yield return null;
        }
    }
}
