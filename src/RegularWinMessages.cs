using System.Collections;
using UnityEngine;

/// <summary>
/// The floating win amount shown for ordinary wins (the footprint's winNotifications).
/// </summary>
public class RegularWinMessages : MonoBehaviour
{
    public static RegularWinMessages instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Where the amount floats; hidden between wins.
    /// </summary>
    public TextBoxProxy _text;

    /// <summary>
    /// Floats the amount for the duration (style 1: a "+" in front, as for coins given).
    /// </summary>
    public void ShowWinAmount(double amount, float duration, int style)
    {
        if (_text == null)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(ShowWinAmountCor((style == 1 ? "+" : string.Empty) + amount.ToString("N0"), duration));
    }

    IEnumerator ShowWinAmountCor(string text, float duration)
    {
        _text.gameObject.SetActive(true);
        _text.text = text;
        yield return new WaitForSeconds(duration);
        _text.gameObject.SetActive(false);
    }
}
