using UnityEngine;

/// <summary>
/// Gives a symbol's still art (its normal sprite) to whoever draws the symbol outside the reels.
/// </summary>
public abstract class SymbolArtProvider : MonoBehaviour
{
	public abstract Sprite GetNormalSprite();
}
