using System;
using UnityEngine;

/// <summary>
/// A theme's setup on its prefab: id, symbols, reels, music and where its spins come from. Its
/// reel strips and paytable are text assets, one row a line, fields split by tabs: a strip row
/// names a reel's symbols from the top (reels of different lengths leave their ends empty), a
/// paytable row a symbol and what 1, 2, 3... of it pay.
/// </summary>
public class SlotMachineThemeConfig : MonoBehaviour
{
    /// <summary>
    /// The theme's art beside its symbols.
    /// </summary>
    [Serializable]
    public class Config
    {
        public Sprite _reelBg;
        public Sprite _reelBgFS;
    }

    public string _id;

    /// <summary>
    /// The theme's name as the player sees it.
    /// </summary>
    public string _name;
    public ServerSpinsManager.ServerSpinsType _SpinsType;
    public ReelsConfig _reelsConfig;
    public ReelSpinList _reelSpinList;
    public FCSoundClip _music;
    public Config _config = new Config();

    public TextAsset _reelStrips;
    public TextAsset _paytable;

    /// <summary>
    /// Scatters on the board that make a scatter win.
    /// </summary>
    public int _scatterWinCount = 3;

    /// <summary>
    /// Free spins that _scatterWinCount scatters award, then one more, two more...; more scatters
    /// than the list holds award its last entry. Empty: scatters award no free spins.
    /// </summary>
    public int[] _freeSpinsAwarded = new int[0];

    /// <summary>
    /// The intro shown when scatters award free spins; none goes straight to the free spins.
    /// </summary>
    public StaticFeatureStartScreen _freeSpinsStartScreenPrefab;

    public Vector2 _SymbolSize = new Vector2(100f, 100f);
    public float _ReelPadding;
    public Vector2 _extraReelMask;
    public bool _overlappingMasks;

    /// <summary>
    /// The strip position each reel shows when the theme loads.
    /// </summary>
    public int _reelStripStart;
    public bool _usePerReelStripStart;
    public int[] _perReelStripStart = new int[0];

    /// <summary>
    /// Played on each symbol of a payline when it is shown.
    /// </summary>
    public GameObject _fxPaylinePrefab;

    /// <summary>
    /// The frame drawn around a winning symbol's animation (one for tall symbols), in the paylines'
    /// color or a color of the theme's own; none when the theme draws frames on its symbols itself.
    /// </summary>
    public FrameAnimation _fxSymbolFramePrefab;
    public FrameAnimation _fxTallSymbolFramePrefab;
    public bool _handleFrameOnSymbol;
    public bool _useCustomPaylinesColor;
    public Color _customPaylinesColor = Color.white;

    /// <summary>
    /// The reels holder moves while wins show, so the off-screen cameras follow their symbols.
    /// </summary>
    public bool _reelsHolderAnimates;

    /// <summary>
    /// The theme's bonus game, a prefab with a MiniGameBase that a spin winning bonus plays starts
    /// (none: the theme has no bonus game), the name it goes by in the log, and the screen shown
    /// before it when the theme has one.
    /// </summary>
    public GameObject _bonusGamePrefab;
    public string _bonusGameType;
    public StaticFeatureStartScreenLights _bonusStartScreenPrefab;

    /// <summary>
    /// The bonus game's jackpot slice may pay a progressive tournament's pool.
    /// </summary>
    public bool _canOverrideJackpot;

    /// <summary>
    /// Set by SlotMachineFlow when the theme carries one.
    /// </summary>
    [HideInInspector]
    public bool _useNewFlow;

    /// <summary>
    /// The theme's symbols, the prefabs under it; hidden ones (switched off themselves) only with
    /// includeHidden, whether the theme itself is live yet or not.
    /// </summary>
    public Symbol[] GetSymbols(bool includeHidden = true)
    {
        return Array.FindAll(GetComponentsInChildren<Symbol>(true), s => includeHidden || s.gameObject.activeSelf);
    }

    public bool HasBonusGame()
    {
        return _bonusGamePrefab != null;
    }

    public GameObject GetBonusGamePrefab()
    {
        return _bonusGamePrefab;
    }

    /// <summary>
    /// A new instance of the bonus game, which starts itself; null when the theme has none.
    /// </summary>
    public GameObject InstantiateBonusGame()
    {
        return _bonusGamePrefab != null ? Instantiate(_bonusGamePrefab) : null;
    }
}
