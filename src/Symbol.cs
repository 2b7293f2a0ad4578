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
