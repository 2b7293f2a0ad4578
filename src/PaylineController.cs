using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a spin's wins on the machine: a line of text per win, and the symbols of each win
/// highlighted in turn, round and round when looping.
/// </summary>
public class PaylineController : MonoBehaviour
{
    /// <summary>
    /// The win being shown.
    /// </summary>
    public class PaylineAnimationState
    {
        public PaylineResult _result;

        /// <summary>
        /// The round of the wins shown: 0 the first time, then one more each time they loop.
        /// </summary>
        public int _pulseNumber;
    }

    public static PaylineController instance;

    /// <summary>
    /// Copied under _resultsRoot for each win.
    /// </summary>
    public TextBoxProxy _resultTextPrefab;
    public Transform _resultsRoot;

    /// <summary>
    /// Seconds each win is highlighted.
    /// </summary>
    public float _paylineShowTime = 1.5f;
    public FCSoundClip _firstPaylineSound = new FCSoundClip();

    private readonly List<TextBoxProxy> _texts = new List<TextBoxProxy>();
    private Coroutine _showCor;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the wins; additive keeps the ones already shown. The first win's sound plays when
    /// asked for.
    /// </summary>
    public void ShowPaylineResults(List<PaylineResult> results, bool additive, bool loop, bool playFirstSound)
    {
        if (!additive)
        {
            HidePaylines();
        }
        if (results == null || results.Count == 0)
        {
            return;
        }

        foreach (PaylineResult result in results)
        {
            TextBoxProxy text = Instantiate(_resultTextPrefab, _resultsRoot);
            text.name = "Win";
            text.text = Describe(result);
            text.gameObject.SetActive(true);
            _texts.Add(text);
        }

        if (playFirstSound && FCSoundClip.IsValid(_firstPaylineSound))
        {
            AudioPlayer.instance.PlaySoundEffectForTime(_firstPaylineSound, 0f, null, null);
        }
        _showCor = StartCoroutine(HighlightWins(new List<PaylineResult>(results), loop));
    }

    public static string Describe(PaylineResult result)
    {
        string where = result._paylineIndex >= 0 ? "Line " + (result._paylineIndex + 1) : "Scatter";
        return where + ": " + result._count + " x " + result._symbol + " pays " + result._payOut.ToString("N0");
    }

    IEnumerator HighlightWins(List<PaylineResult> results, bool loop)
    {
        int pulse = 0;
        do
        {
            foreach (PaylineResult result in results)
            {
                PaylineAnimationState state = new PaylineAnimationState { _result = result, _pulseNumber = pulse };
                for (int i = 0; i < result._count; i++)
                {
                    ReelSymbol symbol = ReelManagerView.instance.GetSymbols(result._reelPositions[i])[result._symbolPositions[i]];
                    symbol.PlaySymbolAnim(SymbolHighlight.Payline, state, _paylineShowTime);
                    symbol.PaylineHighlight(0f);
                }
                yield return new WaitForSeconds(_paylineShowTime);
            }
            pulse++;
        }
        while (loop);
        _showCor = null;
    }

    /// <summary>
    /// Takes the wins off the machine.
    /// </summary>
    public void HidePaylines()
    {
        if (_showCor != null)
        {
            StopCoroutine(_showCor);
            _showCor = null;
        }
        foreach (TextBoxProxy text in _texts)
        {
            Destroy(text.gameObject);
        }
        _texts.Clear();
    }
}
