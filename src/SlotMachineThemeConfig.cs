using System;
using UnityEngine;

/// <summary>
/// A theme's setup on its prefab: id, symbols, reels, music and where its spins come from.
/// </summary>
public class SlotMachineThemeConfig : MonoBehaviour
{
    public string _id;
    public ServerSpinsManager.ServerSpinsType _SpinsType;
    public ReelsConfig _reelsConfig;
    public FCSoundClip _music;

    /// <summary>
    /// Set by SlotMachineFlow when the theme carries one.
    /// </summary>
    [HideInInspector]
    public bool _useNewFlow;

    public Symbol[] GetSymbols(bool includeHidden = true)
    {
        throw new NotImplementedException();
    }
}
