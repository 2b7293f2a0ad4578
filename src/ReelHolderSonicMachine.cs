using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The frame holding the reels of the Sonic-style machine: when enough of its symbol land, the
/// frame shakes once the reels have stopped, holding the spin's end until it settles.
/// </summary>
public class ReelHolderSonicMachine : MonoBehaviour
{
    public static ReelHolderSonicMachine instance;

    public Transform _reelHolder;
    public SymbolValue _symbol = SymbolValue.Hi_Wild;
    public int _minCount = 2;
    public float _shakeTime = 0.5f;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Enough of the symbol are on the final board.
    /// </summary>
    public bool ShouldRunView()
    {
        int count = 0;
        foreach (SymbolSpriteData[] reel in SlotMachine.instance._model._symbolCollectionManagerModel._finalBoard)
        {
            foreach (SymbolSpriteData cell in reel)
            {
                if (cell._symbolValue == _symbol)
                {
                    count++;
                }
            }
        }
        return count >= _minCount;
    }

    public IEnumerator OnReelsStopBlocking()
    {
        ZENLANIX.Debug.Log("ReelHolderSonicMachine: " + _symbol + " landed, the reel holder pulses");
        yield return _reelHolder.DOPunchScale(new Vector3(0.05f, 0.05f, 0f), _shakeTime).WaitForCompletion();
    }
}
