/*
 * A ScriptableObject asset that can be created from the editor's asset menu. It holds settings for
 * UI and game presentation: mostly string fields grouped under inspector headers for slot machine,
 * lobby, dialogs, tournaments and trophy cards, plus sprites, materials, colors and prefab
 * objects. Other fields cover reel configuration, VIP level looks and pinata ranks. It has no
 * behavior of its own; other code reads the fields. Per-game overrides pair a game id with
 * variable names and replacement values written as text.
 */
using System;
using UnityEngine;

[CreateAssetMenu]
public class PrefabFootprintConfig : ScriptableObject
{
	public const string FOOTPRINT_PATH = "Assets/Engine/-prefab config/Footprints";

	[Header("Slot Machine")]
	public string slotMachine;

	public string defaultInformationMessages;
	public Sprite bonusGameSkipButton;
	public string reelsConfigData;

	/// <summary>
	/// Pairs a reel configuration type with a resource path, so a reel configuration can have its
	/// own data source.
	/// </summary>
	[Serializable]
	public class CustomReelsConfigs
	{
		public ReelsConfig.ReelsConfiguration	configType;
		public string							reelsConfigResourcePath;
	}

	public CustomReelsConfigs[] customReelsConfigs;
	public GameObject fxAutoSpin;
	public GameObject fxAutoSpinTablet;
	/// <summary>
	/// The auto-spin effects come in phone and tablet variants, both in the plain and the enabled
	/// state.
	/// </summary>
	public GameObject fxAutoSpinEnabled;
	public GameObject fxAutoSpinEnabledTablet;
	public GameObject fxCoin;

    [Header("Lobby")]
    public string topBar;

    public string topBarTablet;
    public string bottomBar;
    public string bottomBarTablet;
    public string tiledLobby;
	public string lobbyMap;
	public string tiledLobbyGameSpecificObject;
	public string sideBar;
	public string globalSidebar;
	public string downloadingAnimation;
	public string themeLoadingAnimation;
	public string winnerBonusProgressBar;
	public string winnerBonusProgressBarInGame;
	public string winnerBonusProgressBarInGameTablet;
	public string progressLoadingBar;

	[Header("Dialogs")] 
	public string dailyBonus;

	public string cloudSync;
	public string generic;
	public string giftBox;
	public string coinStore;
	public string coinStorePostPurchase;
	public string rewardDialog;
	public string levelUp;
	public string levelUpSlider;
	public string options;
	public string paytable;
	public string vipMain;
	public string vipPopUp;
	public string winNotifications;
	public string downloadingAndError;
	public string rateUs;
	public string hourlyBonusPopup;
	public string deviceGuidConflict;
	public string bigTexts;
	public BigWinTextSkin genericBigWin;
	public string coinFountain;
	public string coinFountainMega;
	public string coinFountainEpic;
	public string newGameUnlockedScreen;
	public string piggyBankWindow;
	public string mysteryGiftWindow;
	public string mysteryGiftNotif;
	public string winnerBonusWindow;
	public string dailyWheelPostWinPopup;
	public string masteryStarsWindow;
	public string tournamentIsntOverScreen;
	public string dailyStreakReward;
	public string workInProgress;
	public string faq;
	public FaqData faqData;
	public string ageGate;
	public string about;
	public string questRewardScreen;
	public string questDifficultyWindow;
	public string questOverviewScreen;
	public string timedQuestStartScreen;
	public string freeMaxBetCountUpScreen;
	public string hourlyBonusWindow;
	public string goldPass;
	public string update;
	public string dailyChallengeWindow;
	public string dailyChallengePopup;
	public string collectableCardWindow;
	public string trophyCardGrantWindow;
	public string vipPromoReward;
	public string trophyCardTutorial;

    [Header("Tournament Dialogs")]
	public string betInterstitial;
	public string identityScreen;
	public string rankScreen;
	public string resultsScreen;
	public string lobbyProggressiveCounter;
	public string slotsProgressiveCounter;
	public string progressiveWinDialogTablet;
	public string progressiveWinDialogPhone;
	public string tournamentIcons;
	public string tournamentLobbyBadge;
	public string tournamentLobbyWindow;

    [Header("Vip")]
	public Material _vipColorFontMaterial;
	[Serializable]
	public class VipLevelSettings
	{
		public Sprite _badge;
		public Sprite _badgeSmall;
		public Sprite _border;
		public Color _color;
		public Color _textColor;
	}
	/// <summary>
	/// One entry per VIP level, holding its badge sprites, border sprite, main color and text
	/// color.
	/// </summary>
	public VipLevelSettings[] _vipLevelSettings;
	public string vipLevelInfoPrefab;

    [Header("Pinata")]
    public Sprite[] _pinataSprites;
    public string[] _pinataNames;
    /// <summary>The level that unlocks each pinata rank, by rank.</summary>
    public int[] _pinataUnlockLevels = new int[0];

	[Header("Trophy Cards")]
	public string trophyCardTrophyPrefab;
	public string trophyCardExtraSprites;

	/// <summary>
	/// Each override names a game id and a list of pairs, each holding a variable name and the
	/// replacement value as a string.
	/// </summary>
	[Serializable]
	public class FootprintOverride
	{
		[Serializable]
		public class VariableValuePair
		{
			public string variableName;
			public string overrideValue;
		}
		public string gameId;
		public VariableValuePair[] overrides;
	}
    /// <summary>
    /// Several games can each have their own entry in this array.
    /// </summary>
    [Header("Overrides")]
	public FootprintOverride[] footprintOverrides;
}
