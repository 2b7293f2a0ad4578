using UnityEngine;

/// <summary>
/// The view side of the reel spin manager; Brain adds it to the manager's object. It makes the
/// loaded theme's reels under the machine's reels holder and hands out their symbols.
/// </summary>
public class ReelManagerView : MonoBehaviour
{
    public static ReelManagerView instance;

    public ReelController[] _reels = new ReelController[0];

    public int _NumReels
    {
        get { return _reels.Length; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One reel from the theme's reel prefab per reel of its layout, side by side, showing the
    /// symbols at the theme's strip start.
    /// </summary>
    public void OnMachineLoad(SlotMachineThemeConfig theme, Transform reelsHolder)
    {
        ReelsConfig config = theme._reelsConfig;
        _reels = new ReelController[config._NumReels];
        for (int i = 0; i < _reels.Length; i++)
        {
            _reels[i] = Instantiate(config._ReelPrefab);
            _reels[i].Init(i, config, reelsHolder, theme._SymbolSize.x, theme._ReelPadding);
            _reels[i].OnMachineLoad(theme);
        }
    }

    /// <summary>
    /// The reel's symbols in view, from the top; with all, the hidden ones above and below too.
    /// </summary>
    public ReelSymbol[] GetSymbols(int reel, bool all = false)
    {
        return all ? _reels[reel]._symbols : _reels[reel]._symbolsVisible;
    }
}
