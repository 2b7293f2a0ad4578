using System;
using UnityEngine;

/// <summary>
/// One symbol of a theme, on its prefab: its value and its art.
/// </summary>
public class Symbol : MonoBehaviour
{
    public SymbolValue _value;
    public SymbolAnimation _symbolAnimation;
    public SymbolStatic _symbolStatic;

    public static SymbolType GetSymbolType(SymbolValue value)
    {
        throw new NotImplementedException();
    }
}
