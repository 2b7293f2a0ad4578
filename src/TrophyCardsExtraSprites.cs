/*
 * Holds four sprites that TrophyCardGrantWindow loads from Resources.
 */
using UnityEngine;

public class TrophyCardsExtraSprites : MonoBehaviour
{
    public Sprite _cardPackSprite;
    public Sprite _lowerBackgroundLayer;
    public Sprite _completeSpriteBackground;
    public Sprite _trophyCardLogo;
}
