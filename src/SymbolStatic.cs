using UnityEngine;

/// <summary>
/// The still art of a symbol that has no animation.
/// </summary>
public class SymbolStatic : MonoBehaviour
{
    public Sprite _normalSprite;

    /// <summary>
    /// An art provider beside it (the part of the theme's skin for the symbol) gives the sprite,
    /// when it has one.
    /// </summary>
    void Awake()
    {
        SymbolArtProvider provider = GetComponent<SymbolArtProvider>();
        Sprite sprite = provider != null ? provider.GetNormalSprite() : null;
        if (sprite != null)
        {
            _normalSprite = sprite;
        }
    }
}
