using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TreasurePrizeUguiLayout : MonoBehaviour
{
    [Serializable]
    public class TreasurePrizeSprites
    {
        public TreasurePrizeType _type;
        public Sprite _sprite;
    }

    public TreasurePrizeSprites[] _prizeSprites;
    public TextMeshProUGUI _prizeAmount;
    public Image _prizeImage;

    /// <summary>
    /// Get the Sprite of the specified prize
    /// </summary>
    public Sprite GetPrizeSprite(TreasurePrizeType type)
    {
        // The first matching entry wins. An unknown type returns null, which leaves the Image with
        // no sprite.
        for (int i = 0; i < _prizeSprites.Length; i++)
        {
            TreasurePrizeSprites prize = _prizeSprites[i];
            if (prize._type == type) return prize._sprite;
        }

        return null;
    }

    /// <summary>
    /// Initialize the layout with specified prize type and amount
    /// </summary>
    public void Init(TreasurePrizeType type, double amount)
    {
        _prizeAmount.text = amount.ToString("N0");
        _prizeImage.sprite = GetPrizeSprite(type);
    }
}
