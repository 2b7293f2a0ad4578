using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A theme's landing animation: once the reels have stopped, the symbols of the listed kinds on the
/// board play their special animation for its time, holding the spin's end, then stand still.
/// </summary>
public class SymbolLandAnimation : MonoBehaviour
{
    public List<SymbolValue> _symbols = new List<SymbolValue>();
    public float _animationTime = 1f;

    public IEnumerator OnReelsStopBlocking()
    {
        List<ReelSymbol> landed = new List<ReelSymbol>();
        ReelManagerView view = ReelManagerView.instance;
        for (int reel = 0; reel < view._NumReels; reel++)
        {
            foreach (ReelSymbol symbol in view.GetSymbols(reel))
            {
                if (_symbols.Contains(symbol._SymbolValue))
                {
                    landed.Add(symbol);
                }
            }
        }
        if (landed.Count == 0)
        {
            yield break;
        }

        ZENLANIX.Debug.Log("SymbolLandAnimation: " + landed.Count + " symbols landed");
        foreach (ReelSymbol symbol in landed)
        {
            SymbolAnimation animation = symbol.GetComponentInChildren<SymbolAnimation>();
            if (animation != null)
            {
                animation.PlaySpecialAnimation1();
            }
        }
        yield return new WaitForSeconds(_animationTime);
        foreach (ReelSymbol symbol in landed)
        {
            SymbolAnimation animation = symbol.GetComponentInChildren<SymbolAnimation>();
            if (animation != null)
            {
                animation.MakeStatic();
            }
        }
    }
}
