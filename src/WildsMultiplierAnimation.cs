using DG.Tweening;
using UnityEngine;

/// <summary>
/// The "x2", "x3"... shown over the reels for a wild's multiplier.
/// </summary>
public class WildsMultiplierAnimation : MonoBehaviour
{
    public Transform _t;
    public TextBoxProxy _text;

    /// <summary>
    /// Shows the multiplier, popping in unless instant.
    /// </summary>
    public void AnimateX(int multiplier, bool instant)
    {
        _text.text = "x" + multiplier;
        if (!instant)
        {
            Vector3 scale = _t.localScale;
            _t.localScale = Vector3.zero;
            _t.DOScale(scale, 0.3f).SetEase(Ease.OutBack);
        }
    }
}
