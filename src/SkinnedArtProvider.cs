/*
 * Chooses a symbol's sprite by asking the skin overrides singleton for the skin of _symbol and
 * returning the first part whose _color matches that skin's name and has a sprite.
 */
using UnityEngine;

public class SkinnedArtProvider : SymbolArtProvider {
  public SymbolValue _symbol; //here to automatically assign parts based on which symbol/skin we are using
  public NamedColoredPart[] _parts;

  [System.Serializable]
  public class NamedColoredPart {
    public string _color;
    public GameObject _gameObject;
    public Sprite _sprite;
  }

  public override Sprite GetNormalSprite() {
    if (SymbolAnimationSkinOverrides.instance == null) {
      return null;
    }
    SymbolAnimationSkinOverrides.SkinSettings skinSettings = SymbolAnimationSkinOverrides.instance.GetSkin(_symbol, string.Empty);
    if (skinSettings == null) {
      return null;
    }

    for (int i = 0, len = _parts.Length; i < len; ++i) {
      NamedColoredPart part = _parts[i];
      if (part._color == skinSettings._name && part._sprite != null) {
        return part._sprite;
      }
    }

    // Null is also returned when the overrides singleton or skin is missing.
    return null;
  }
}
