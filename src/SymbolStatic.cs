using UnityEngine;

/// <summary>
/// The still art of a symbol that has no animation.
/// </summary>
public class SymbolStatic : MonoBehaviour
{
    public Sprite _normalSprite;
}
