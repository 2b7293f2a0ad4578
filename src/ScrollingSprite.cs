/*
 * Tiles a row of sprites and shifts them by a scroll position to make a scrolling background.
 * Matching free-spins sprites can be faded over them. Setup must run before ScrollBg, because
 * scrolling divides by the sprite height it records.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollingSprite : MonoBehaviour
{
    public ScrollDirection _scrollDirection;
    public float _targetHeight;
    public float _scrollSpeed;
    public float _pos;

    public SpriteRenderer[] _parts;
    public SpriteRenderer[] _partsFS;
    
    private float _spriteHeight;
    public float _startPos { get; private set; }

    private void Awake()
    {
        // The start position is captured once, so ScrollBg calls on re-enable return to it.
        _startPos = _pos;
    }

    private void OnEnable()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        Setup();
        // ScrollBg negates this amount and subtracts it, so _pos ends exactly at _startPos:
        // enabling resets the scroll.
        ScrollBg(-_pos + _startPos);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        enabled = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        enabled = true;
    }

    public void ApplySkin(Sprite sprite, Sprite spriteFS)
    {
        // The free-spins sprites start fully transparent, so SetFreeSpins can fade them in.
        Color clr = new Color(1, 1, 1, 0);

        for (int i = 0; i < _parts.Length; i++)
        {
            SpriteRenderer part = _parts[i];
            part.gameObject.SetActive(true);

            part.sprite = sprite;

            if (i < _partsFS.Length)
            {
                SpriteRenderer partFS = _partsFS[i];
                if (partFS != null) // we only want to apply sprites if we have a FS parallax. It's very possible we don't by default.
                {
                    if (spriteFS == null)
                    {
                        partFS.gameObject.SetActive(false);
                    }
                    else
                    {
                        partFS.gameObject.SetActive(true);
                        partFS.sprite = spriteFS;
                        partFS.color = clr;
                    }
                }
            }
        }
    }

    public void SetFreeSpins(bool val, float animTime, int tweenId)
    {
        if (_partsFS != null)
        {
            foreach (SpriteRenderer renderer in _partsFS)
            {
                // tweenId lets the caller stop or complete all of these fades as one group.
                renderer.DOFade(val ? 1 : 0, animTime).SetId(tweenId);
            }
        }
    }

    public bool _isSetup { get; private set; }
    public void Setup()
    {
        // The height comes from the first part's sprite rect, in pixels, and is used for every
        // part.
        _spriteHeight = _parts[0].sprite.rect.height;
        _isSetup = true;
    }

    public enum ScrollDirection { Horizontal, Vertical }

    public void ScrollBg(float scrollAmount)
    {
        if (!this.enabled)
        {
            return;
        }

        // After the sign flip and the subtraction, _pos increases by the original scrollAmount.
        scrollAmount = -scrollAmount;

        _pos -= scrollAmount;

        // The float remainder keeps the sign of _pos, so negative positions give negative offsets.
        // For example, with height 100 and _pos 250, position is 50 + 50 = 100.
        float position = _pos % _spriteHeight;
        position += _spriteHeight / 2;

        // Only Vertical moves the parts. Part i goes to floor(_targetHeight - i * height -
        // position + height - 50); with height 100 and position 100, that is _targetHeight - 50 -
        // 100i.
        if (_scrollDirection == ScrollDirection.Vertical)
        {
            for (int i = 0; i < _parts.Length; i++)
            {
                SpriteRenderer spr2D = _parts[i];

                spr2D.transform.localPosition = new Vector3(0, Mathf.Floor(_targetHeight - i * _spriteHeight - position + _spriteHeight - 50), 0);
            }
        }
    }
}
