using UnityEngine;

/// <summary>
/// One symbol of a theme, on its prefab: its value and its art.
/// </summary>
public class Symbol : MonoBehaviour
{
    public SymbolValue _value;

    /// <summary>
    /// The symbol's name in the theme: its object's.
    /// </summary>
    public string _name
    {
        get { return name; }
    }
    public SymbolAnimation _symbolAnimation;
    public SymbolStatic _symbolStatic;

    /// <summary>
    /// The animation an expanding symbol plays over its reel; per height (from 1), the animation of
    /// a tall symbol of that height, when they differ from the one drawn for two.
    /// </summary>
    public SymbolAnimation _expandingSymbolAnimation;
    public SymbolAnimation[] _dynamicHeightTallSymbols = new SymbolAnimation[0];

    /// <summary>
    /// Added to the depth of the off-screen camera that shows the symbol's animation (higher: drawn later).
    /// </summary>
    public float _offscreenCameraDepthOffset;

    /// <summary>
    /// The group a value's name puts it in: "Hi_" symbols are high, "Mid" symbols mid.
    /// </summary>
    public static SymbolType GetSymbolType(SymbolValue value)
    {
        string name = value.ToString();
        if (name.StartsWith("Hi_"))
        {
            return SymbolType.High;
        }
        return name.StartsWith("Mid") ? SymbolType.Mid : SymbolType.None;
    }
}
