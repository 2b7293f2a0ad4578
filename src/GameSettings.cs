using System;
using UnityEngine;

/// <summary>
/// The game's settings, carried by the "game-settings" prefab that the loading scene loads first.
/// Awake makes it the instance and keeps it across the level load.
/// </summary>
public class GameSettings : MonoBehaviour
{
	public static GameSettings instance;

	/// <summary>
	/// A tag override for one theme in the lobby; the tags are read as ints by UILobby.
	/// </summary>
	[Serializable]
	public class ThemeTagOverride
	{
		public string _theme = string.Empty;
		public ThemeSelectorTags.TagType _primaryTag;
		public ThemeSelectorTags.TagType _secondaryTag;
	}

	/// <summary>
	/// How wins are celebrated: the big win banners, the bet multiples at which each tier starts
	/// and how long each tier's count-up takes.
	/// </summary>
	[Serializable]
	public class AnimationSettings
	{
		public bool _hasBigWinBanners = true;

		/// <summary>
		/// Where BigWin, MegaWin and EpicWin start, as multiples of the bet.
		/// </summary>
		public float[] _bigWinRatios = { 10f, 25f, 50f };

		/// <summary>
		/// Seconds of count-up per tier, indexed by BigWinText.BigWinType (None first).
		/// </summary>
		public float[] _countUpTimes = { 1f, 4f, 6f, 8f };
	}

	[Serializable]
	public class SoundSettings
	{
		public bool _smallWinTunesPlayedRandomly;
	}

	[Header("Footprint")]
	public PrefabFootprintConfig _footprint;

	[Header("Game")]
	public bool _isClassic;
	public bool _isLights;
	public bool _isDorbetor;
	public bool _isSlotsVacation;
	public bool _usePiggyBank;
	public bool _useServerSpins;
	public double startCoins;

	[Header("Lobby")]
	public LobbyConfig _lobby = new LobbyConfig();
	public bool _useInfiniteLobby;
	public bool _unlockThemesByLevel;
	public bool _allThemesUnlocked;
	public bool _canEnterTournamentFromLobby;
	public bool _playLoadingAnimationBeforeThemeDownload;

	/// <summary>
	/// The themes in lobby order, one tile each.
	/// </summary>
	public SlotMachineLobbyConfig[] _lobbyThemes = new SlotMachineLobbyConfig[0];

	/// <summary>
	/// With _unlockThemesByLevel these follow the lobby order, index for index; otherwise they are
	/// looked up by their theme's id.
	/// </summary>
	public ThemeSpecificSettings[] _themeSpecificSettings = new ThemeSpecificSettings[0];
	public LobbyCardSettings[] _lobbyCardSettings = new LobbyCardSettings[0];
	public ThemeTagOverride[] _tagOverrides = new ThemeTagOverride[0];

	[Header("Animation")]
	public AnimationSettings _animationSettings = new AnimationSettings();

	[Header("Audio")]
	public GlobalAudio _globalAudio;
	public SoundSettings _soundSettings = new SoundSettings();

	[Header("Misc")]
	public Spinner.Style _spinnerStyle;
	public GameObject[] _customGameObjects;

	public SlotMachineLobbyConfig[] LobbyThemes
	{
		get { return _lobbyThemes; }
	}

	/// <summary>
	/// The game's themes, in lobby order.
	/// </summary>
	public SlotMachineLobbyConfig[] _themes
	{
		get { return _lobbyThemes; }
	}

	void Awake()
	{
		instance = this;
		// Loaded in the loading scene, and read by everything in the next one.
		DontDestroyOnLoad(gameObject);
		// The flows find the settings through Core.
		Core.Register(this);
	}

	/// <summary>
	/// Registers with the tuning data manager, so the lobby picks up new data when it arrives.
	/// </summary>
	public void AddOnTuningDataLoadedCallback()
	{
		TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
	}

	void OnTuningDataLoaded(TuningData data)
	{
		if (UILobby.instance != null)
		{
			UILobby.instance.UpdateLobbyData();
		}
	}

	public GlobalAudio GetGlobalAudio()
	{
		return _globalAudio;
	}

	/// <summary>
	/// Returns null when there are no settings at that index.
	/// </summary>
	public ThemeSpecificSettings GetThemeSettings(int index)
	{
		if (_themeSpecificSettings == null || index < 0 || index >= _themeSpecificSettings.Length)
		{
			return null;
		}

		return _themeSpecificSettings[index];
	}

	/// <summary>
	/// Returns null when no settings name the theme.
	/// </summary>
	public ThemeSpecificSettings GetThemeSettings(string themeId)
	{
		if (_themeSpecificSettings == null)
		{
			return null;
		}

		for (int i = 0; i < _themeSpecificSettings.Length; i++)
		{
			var settings = _themeSpecificSettings[i];
			if (settings != null && settings._theme != null && settings._theme._id == themeId)
			{
				return settings;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null for a theme with no card settings, which then uses the normal card.
	/// </summary>
	public LobbyCardSettings GetLobbyCardSettings(string themeId)
	{
		if (_lobbyCardSettings == null)
		{
			return null;
		}

		for (int i = 0; i < _lobbyCardSettings.Length; i++)
		{
			if (_lobbyCardSettings[i] != null && _lobbyCardSettings[i]._theme == themeId)
			{
				return _lobbyCardSettings[i];
			}
		}

		return null;
	}

	/// <summary>
	/// The lobby theme with the id; null when the lobby has none.
	/// </summary>
	public SlotMachineLobbyConfig GetThemeLobbyConfig(string themeId)
	{
		return Array.Find(_lobbyThemes, theme => theme != null && theme._id == themeId);
	}
}
