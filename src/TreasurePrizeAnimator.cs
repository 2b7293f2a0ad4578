/*
 * Displays a prize's highlight effect and its amount text. Awake hides the text; ShowText reveals
 * it with a 0.1-second fade-in the first time and then sets its content. The numeric overload
 * formats with N0.
 */
using Holoville.HOTween;
using UnityEngine;

public class TreasurePrizeAnimator : MonoBehaviour
{
    public TreasurePrizeType _type;

    public ParticleSystem _highlightFx;

    public SpriteRenderer _sprite;
    public TextBoxProxy _amount;

    private void Awake()
    {
        if (_amount != null) _amount.gameObject.SetActive(false);
    }

    public void Highlight()
    {
        if (_highlightFx != null) _highlightFx.Play();
    }

    public void StopHighlight()
    {
        if (_highlightFx != null)
        {
            // Passing true also stops and clears child particle systems.
            _highlightFx.Stop(true);
            _highlightFx.Clear(true);
        }
    }

    public void ShowText(string str, string suffix = "")
    {
        if (_amount != null)
        {
            if (!_amount.gameObject.activeSelf)
            {
                _amount.gameObject.SetActive(true);
                Color endVal = new Color(_amount.color.r, _amount.color.g, _amount.color.b, 0);
                // From tweens from fully transparent back to the current color.
                Holoville.HOTween.HOTween.From(_amount, 0.1f, new TweenParms().Prop("color", endVal));
            }

            _amount.text = str + suffix;
        }
    }

    public void ShowText(double amt, string suffix = "")
    {
        // N0 rounds to a whole number and adds group separators: 1234.6 becomes "1,235" under an
        // English culture.
        ShowText(amt.ToString("N0"), suffix);
    }
}
