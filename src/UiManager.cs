using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the game's screens: which one is up (lobby or slot machine), the windows over them and
/// the music that goes with them. GameLoadingManager instantiates it after the lobby has loaded;
/// it shows the lobby and then counts as loaded.
/// </summary>
public class UiManager : MonoBehaviour
{
	public static UiManager instance;

	/// <summary>
	/// The layer that darkens the screen behind a window.
	/// </summary>
	public class BlackLayer
	{
		public enum Style
		{
			Textured,
			Black
		}
	}

	public GameObject _spinnerPrefab;

	[HideInInspector]
	public UiState _state;
	[HideInInspector]
	public UiState _parentState;

	[HideInInspector]
	public bool _loaded;
	[HideInInspector]
	public bool _fullyLoaded;
	[HideInInspector]
	public bool _inStateTransition;
	[HideInInspector]
	public bool _enteringLobbyAnimationsPlaying;
	[HideInInspector]
	public bool _getNewestSave;

	[HideInInspector]
	public FullScreenWindow _currentFullScreenWindow;

	public event Action _onLobbyShow;

	/// <summary>
	/// Told true when the screen darkens behind a window, false when it clears.
	/// </summary>
	public event Action<bool> _onBlackScreenChanged;

	/// <summary>
	/// The full-screen layer behind the top window, with the art of the textured style.
	/// </summary>
	public Image _blackLayer;
	public Sprite _blackLayerTexture;
	private int _blackLayerCount;

	public bool InSlotMachine
	{
		get { return _state == UiState.SlotMachine; }
	}

	void Awake()
	{
		instance = this;

		if (_blackLayer != null)
		{
			_blackLayer.gameObject.SetActive(false);
			_blackLayer.GetOrAddComponent<Button>().onClick.AddListener(BlackLayerClicked);
		}
	}

	void Start()
	{
		// The lobby is the first screen: its tiles are built now, behind the loading screen, so
		// the loading flow can slide the visible ones in when it fades out.
		_state = UiState.Lobby;
		_parentState = UiState.Lobby;

		if (UILobby.instance != null)
		{
			UILobby.instance.Show();
		}
		else
		{
			FC.Debug.LogError("UiManager.Start: no lobby");
		}

		if (_onLobbyShow != null)
		{
			_onLobbyShow();
		}

		_loaded = true;
		SetPhysicsSettings();
	}

	/// <summary>
	/// The id of the lobby's first theme; empty when the lobby has none.
	/// </summary>
	public static string GetFirstTheme()
	{
		SlotMachineLobbyConfig[] themes = GameSettings.instance.LobbyThemes;
		return themes.Length > 0 ? themes[0]._id : string.Empty;
	}

	/// <summary>
	/// Starts the lobby music.
	/// </summary>
	public void PlayFirstMusic()
	{
		var globalAudio = AudioPlayer.instance._globalAudio;
		if (globalAudio == null || MusicController.instance == null)
		{
			FC.Debug.LogWarning("UiManager.PlayFirstMusic: no global audio or music controller");
			return;
		}

		MusicController.instance.Play(globalAudio._lobbyMusic);
	}

	/// <summary>
	/// Runs when the loading screen has faded: the bars come in and the visible lobby tiles slide
	/// in. The last tile to land clears _enteringLobbyAnimationsPlaying.
	/// </summary>
	public void PlayGameLoadedAnimations()
	{
		_fullyLoaded = true;

		if (LobbyTopBar.instance != null)
		{
			LobbyTopBar.instance.Show();
		}

		if (LobbyBottomBar.instance != null)
		{
			LobbyBottomBar.instance.Show();
		}

		var lobby = UILobby.instance;
		if (lobby == null || !lobby.gameObject.activeInHierarchy)
		{
			_enteringLobbyAnimationsPlaying = false;
			return;
		}

		if (GameSettings.instance._useInfiniteLobby)
		{
			lobby.InfiniteLobbyIntroAnimation();
		}
		else if (!GameSettings.instance._lobby._noSlideInOnLoad)
		{
			lobby._tileSlideCor = lobby.StartCoroutine(lobby.SlideInVisibleTiles());
		}
		else
		{
			_enteringLobbyAnimationsPlaying = false;
		}
	}

	/// <summary>
	/// The screen the player goes back to, as those who send the player there set it.
	/// </summary>
	[HideInInspector]
	public UiState _lastState;

	public static bool IsInLobby()
	{
		return instance != null && instance._state == UiState.Lobby;
	}

	/// <summary>
	/// Back to the lobby from a machine: the machine lets go of its theme (unless told to keep it),
	/// the lobby and its bottom bar come back with the lobby music, and, unless instant or a theme
	/// waits to be played, the visible tiles slide in as after loading. Refused while the reels turn
	/// or a bonus game runs.
	/// </summary>
	public void ShowLobby(bool unloadSlotMachine = true, bool instant = false)
	{
		SlotMachine machine = SlotMachine.instance;
		if (InSlotMachine && machine != null && (machine.IsSpinningOrEndOfSpin || machine._inBonusGame))
		{
			FC.Debug.Log("UiManager.ShowLobby: the machine is busy");
			return;
		}

		FC.Debug.Log("UiManager.ShowLobby" + (instant ? " (instant)" : string.Empty));
		if (InSlotMachine && unloadSlotMachine && machine != null)
		{
			machine.UnloadTheme();
		}

		_state = UiState.Lobby;
		_parentState = UiState.Lobby;

		UILobby lobby = UILobby.instance;
		// A theme waiting to be played is entered as the lobby shows: no tiles slide in before it.
		bool themeToPlay = lobby._hasThemeToPlay;
		PromoManager.SetTransitionState();
		lobby.Show();
		if (LobbyBottomBar.instance != null)
		{
			LobbyBottomBar.instance.Show();
		}

		if (!instant && !themeToPlay && !GameSettings.instance._useInfiniteLobby && !GameSettings.instance._lobby._noSlideInOnLoad && lobby._tiles.Count > 0)
		{
			_enteringLobbyAnimationsPlaying = true;
			lobby.GetVisibleTilesForSlideIn();
			lobby._tileSlideCor = lobby.StartCoroutine(lobby.SlideInVisibleTiles());
		}

		PlayFirstMusic();
		if (_onLobbyShow != null)
		{
			_onLobbyShow();
		}
		SetUiButtonsToProperStatus();
	}

	/// <summary>
	/// Leaves the lobby for the theme's machine: the lobby and its bottom bar go, the machine loads
	/// the theme, and the window block the lobby tile set while loading is lifted.
	/// </summary>
	public void HideLobbyAndLoadSlotMachine(SlotMachineLobbyConfig theme, bool fromPromo, bool enterTournament)
	{
		FC.Debug.Log("UiManager.HideLobbyAndLoadSlotMachine: " + theme._id + (fromPromo ? " (promo)" : string.Empty));
		_state = UiState.SlotMachine;
		_parentState = UiState.SlotMachine;
		PromoManager.SetTransitionState();

		UILobby.instance.Hide();
		if (LobbyBottomBar.instance != null)
		{
			LobbyBottomBar.instance.Hide();
		}

		SlotMachine.instance.LoadTheme(theme);

		WindowManager.instance.RemoveWindowBlock("Loading SlotMachine");
		SetInStateTransition(false);
	}

	/// <summary>
	/// The lobby can be left once the game has loaded and the lobby's entering animations are over.
	/// </summary>
	public bool CanLeaveLobby()
	{
		return _fullyLoaded && !_enteringLobbyAnimationsPlaying;
	}

	/// <summary>
	/// A machine may load from the lobby while no full screen window is over it.
	/// </summary>
	public bool ShouldLoadSlotMachine()
	{
		return _state == UiState.Lobby && _currentFullScreenWindow == null;
	}

	public void SetInStateTransition(bool status)
	{
		_inStateTransition = status;
	}

	/// <summary>
	/// The theme is one of the lobby's.
	/// </summary>
	public bool IsThemeValidForGame(string themeId)
	{
		return GameSettings.instance.GetThemeLobbyConfig(themeId) != null;
	}

	/// <summary>
	/// Back: the top window closes when it lets back close it (force: unless it vetoes every close),
	/// and only a forced back goes on; then a machine goes back to the lobby, and the back key in
	/// the lobby asks whether to quit.
	/// </summary>
	public void GoBack(bool force, bool fromBackButton)
	{
		WindowV2 window = WindowManager.instance.GetCurrentWindow();
		if (window != null)
		{
			if (force || window._tryCloseFromBackClick)
			{
				window.TryHide(force);
			}
			if (!force)
			{
				return;
			}
		}

		if (InSlotMachine)
		{
			ShowLobby();
		}
		else if (fromBackButton)
		{
			QuitButtonPressed();
		}
	}

	/// <summary>
	/// The spin key does what the machine's spin button does.
	/// </summary>
	public void SpinReels()
	{
		SlotMachine.instance._uiManagerSlotMachine.Handle_spinButtonButtonDownEventInternal(false);
	}

	public void SetSlotMachineButtonStatus(bool status, bool immediate = false)
	{
		SlotMachine.instance._uiManagerSlotMachine.SetButtonStatus(status);
	}

	public void SetSlotMachineButtonStatusForSpin(bool status)
	{
		SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonStatus(status);
	}

	/// <summary>
	/// The buttons of the top and bottom bars, off while something on the machine must not be
	/// left.
	/// </summary>
	public void SetUiButtonStatus(bool status)
	{
		foreach (MonoBehaviour bar in new MonoBehaviour[] { LobbyTopBar.instance, LobbyBottomBar.instance })
		{
			if (bar != null)
			{
				foreach (UnityEngine.UI.Button button in bar.GetComponentsInChildren<UnityEngine.UI.Button>(true))
				{
					button.interactable = status;
				}
			}
		}
	}

	/// <summary>
	/// The bars' and the machine's buttons as the machine's state asks: on while it is idle (or in
	/// the lobby), off while a spin or bonus game runs.
	/// </summary>
	public void SetUiButtonsToProperStatus()
	{
		bool idle = !InSlotMachine || !SlotMachine.instance.IsSpinningOrEndOfSpin;
		SetUiButtonStatus(idle);
		if (InSlotMachine)
		{
			SetSlotMachineButtonStatus(idle);
			SetSlotMachineButtonStatusForSpin(idle);
		}
	}

	/// <summary>
	/// The machine is idle and no spin follows: auto spin, if on, ends, and the machine's buttons
	/// are the player's again.
	/// </summary>
	public void CheckForOptions()
	{
		SlotMachine.instance.SetAutoSpin(false);
		SetSlotMachineButtonStatus(true, false);
	}

	/// <summary>
	/// Set while something on screen (the bonus wheel) moves by physics; SetPhysicsSettings then
	/// runs the physics step, which is otherwise held.
	/// </summary>
	public static bool _needsPhysics;

	public void SetPhysicsSettings()
	{
		Physics2D.autoSimulation = _needsPhysics;
	}

	/// <summary>
	/// A bonus game won the progressive jackpot: it is credited and the player told.
	/// </summary>
	public void ShowJackpotWinnerWindow(double amount)
	{
		Brain.instance._credits.AddCredits(amount, true, CreditBalanceModel.Giver.SlotMachineWin);
		Brain.instance.ShowGenericInfoMessage("You won the jackpot: " + amount.ToString("N0") + " coins!", null, "COLLECT", "JACKPOT!");
	}

	/// <summary>
	/// Frees the assets no longer used, after the delay (a closed screen's, when close).
	/// </summary>
	public void UnloadAssets(float delay = 0f, bool close = false)
	{
		StartCoroutine(UnloadAssetsCor(delay, close));
	}

	IEnumerator UnloadAssetsCor(float delay, bool close)
	{
		yield return new WaitForSeconds(delay);
		FC.Debug.Log("UiManager.UnloadAssets" + (close ? ": screen closed" : string.Empty));
		yield return Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Asks first; the game quits (and saves on the way out) on yes.
	/// </summary>
	public void QuitButtonPressed()
	{
		ShowGenericDialog("Quit", "Are you sure you want to leave the game?", () =>
		{
			FC.Debug.Log("UiManager.QuitButtonPressed: quitting");
			Application.Quit();
		}, "Yes", "No", true);
	}

	/// <summary>
	/// The add-coins button (or anything standing for it): opens the coin store on its coins page.
	/// </summary>
	public void AddCreditsButton(Transform button)
	{
		FC.Debug.Log("UiManager.AddCreditsButton: " + (button != null ? button.name : string.Empty));
		IAPScreenV2._showGems = false;
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.coinStore);
	}

	/// <summary>
	/// Darkens the screen behind the top window: the layer fades to alpha over time after the delay.
	/// Layers are counted; the screen clears when each added one is removed.
	/// </summary>
	public void AddBlackLayer(BlackLayer.Style style, float time = 0f, float delay = 0f, float alpha = 1f)
	{
		_blackLayerCount++;
		if (_blackLayer == null)
		{
			return;
		}

		_blackLayer.sprite = style == BlackLayer.Style.Textured ? _blackLayerTexture : null;
		CanvasGroup cg = _blackLayer.GetOrAddComponent<CanvasGroup>();
		DOTween.Kill(cg);
		if (!_blackLayer.gameObject.activeSelf)
		{
			cg.alpha = 0f;
			_blackLayer.gameObject.SetActive(true);
		}
		RestoreBlackLayerOrder();
		cg.DOFade(alpha, time).SetDelay(delay);

		if (_blackLayerCount == 1 && _onBlackScreenChanged != null)
		{
			_onBlackScreenChanged(true);
		}
	}

	/// <summary>
	/// Takes one layer away; the last one fades out over time and the screen clears.
	/// </summary>
	public void RemoveBlackLayer(float time)
	{
		if (_blackLayerCount == 0)
		{
			FC.Debug.LogWarning("UiManager.RemoveBlackLayer: no black layer");
			return;
		}

		_blackLayerCount--;
		if (_blackLayer == null)
		{
			return;
		}

		if (_blackLayerCount > 0)
		{
			RestoreBlackLayerOrder();
			return;
		}

		CanvasGroup cg = _blackLayer.GetOrAddComponent<CanvasGroup>();
		DOTween.Kill(cg);
		cg.DOFade(0f, time).OnComplete(() => _blackLayer.gameObject.SetActive(false));

		if (_onBlackScreenChanged != null)
		{
			_onBlackScreenChanged(false);
		}
	}

	public bool HasBlackLayer()
	{
		return _blackLayerCount > 0;
	}

	/// <summary>
	/// Sorts the black layer on its own (over or under an effect that is not a window).
	/// </summary>
	public void SetBlackLayerOrder(string sortingLayerName, int order)
	{
		if (_blackLayer == null)
		{
			return;
		}

		Canvas canvas = _blackLayer.GetOrAddComponent<Canvas>();
		canvas.overrideSorting = true;
		canvas.sortingLayerName = sortingLayerName;
		canvas.sortingOrder = order;
	}

	/// <summary>
	/// Back in the windows' order, just behind the top window (over everything when none is up).
	/// </summary>
	public void RestoreBlackLayerOrder()
	{
		if (_blackLayer == null)
		{
			return;
		}

		Canvas canvas = _blackLayer.GetComponent<Canvas>();
		if (canvas != null)
		{
			canvas.overrideSorting = false;
		}

		Transform layer = _blackLayer.transform;
		WindowV2 window = WindowManager.instance != null ? WindowManager.instance.GetCurrentWindow() : null;
		layer.SetAsLastSibling();
		if (window != null && window.transform.parent == layer.parent)
		{
			layer.SetSiblingIndex(window.transform.GetSiblingIndex());
		}
	}

	/// <summary>
	/// A tap on the black layer closes the top window when the window allows it.
	/// </summary>
	void BlackLayerClicked()
	{
		WindowV2 window = WindowManager.instance.GetCurrentWindow();
		if (window != null && window._tryCloseFromBackClick)
		{
			window.TryHide(false);
		}
	}


	/// <summary>
	/// Takes the player back to the lobby while a replaced save loads, since the machine being
	/// played may not be open in the new data.
	/// </summary>
	public void ShowBackToLobbyLoading()
	{
		if (InSlotMachine)
		{
			GoBack(true, false);
		}
	}

	/// <summary>
	/// The reason and the current save's summary, for the cloud sync's tracking event.
	/// </summary>
	public string GetCloudSyncSaveInfoString(string reason)
	{
		return reason + ": " + DataPersister.instance._data.GetSaveInfo();
	}

	/// <summary>
	/// A message with one button (two when secondButtonText is given); onButton runs when the first
	/// is pressed. closeFromBlack: a tap on the black layer or the close button may dismiss it,
	/// otherwise a button must be pressed.
	/// </summary>
	public void ShowTournamentLobbyWindow()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.tournamentLobbyWindow);
	}

	public void ShowGenericDialog(string title, string message, Action onButton, string buttonText, string secondButtonText, bool closeFromBlack)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.generic, (window) =>
		{
			window._tryCloseFromBackClick = closeFromBlack;
			((GenericDialog)window).SetData(title, message, (yes) =>
			{
				if (yes && onButton != null)
				{
					onButton();
				}
			}, buttonText, secondButtonText, !closeFromBlack);
		});
	}

	/// <summary>
	/// The review question after a big win; with no prefab to show, the flow waiting on it goes on.
	/// </summary>
	public void ShowReviewQuestionnaireScreen()
	{
		string path = GameSettings.instance._footprint.rateUs;
		if (string.IsNullOrEmpty(path) || Resources.Load<GameObject>(path) == null)
		{
			FC.Debug.LogError("UiManager.ShowReviewQuestionnaireScreen: no prefab at Resources/" + path);
			ReviewQuestionnaireScreen._showing = false;
			return;
		}

		WindowManager.instance.TryShowWindow(path);
	}

	public void ShowWIPDialog()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.workInProgress);
	}

	/// <summary>
	/// The paytable window on the index-th of its pages for the layout (the machine's paytable or a
	/// tournament's rules); the other pages are hidden.
	/// </summary>
	public void ShowPaytable(PaytablePage.Layout page, int index)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.paytable, (window) =>
		{
			PaytablePage[] pages = window.GetComponentsInChildren<PaytablePage>(true).Where(p => p._layout == page).ToArray();
			foreach (PaytablePage p in window.GetComponentsInChildren<PaytablePage>(true))
			{
				p.gameObject.SetActive(pages.Length > 0 && p == pages[Mathf.Clamp(index, 0, pages.Length - 1)]);
			}
		});
	}

	/// <summary>
	/// The reward dialog with its title and the coins given; the coroutine ends when it has closed.
	/// </summary>
	public Coroutine ShowRewardDialog(string title, double amount, bool fromVideo = false)
	{
		return StartCoroutine(ShowRewardDialogCor(title, amount, fromVideo));
	}

	IEnumerator ShowRewardDialogCor(string title, double amount, bool fromVideo)
	{
		FC.Debug.Log("UiManager.ShowRewardDialog: " + title + " " + amount.ToString("N0") + (fromVideo ? " (video)" : string.Empty));
		bool closed = false;
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.rewardDialog, window =>
		{
			PostPurchaseDialog dialog = (PostPurchaseDialog)window;
			dialog.SetTitle(title);
			dialog.Set(amount);
			window.AddOnHideCallback(hidden => closed = true);
		});

		while (!closed)
		{
			yield return null;
		}
	}

	/// <summary>
	/// The post-purchase dialog with what the purchase gave; it waits for the window before it (the
	/// store, when fromStore).
	/// </summary>
	public void ShowIAPPostPurchase(PurchaseResult result, bool fromStore = false, Action<WindowV2> onShow = null)
	{
		IAPPackageData package = result._package;
		FC.Debug.Log("UiManager.ShowIAPPostPurchase: " + package.sku + " coins " + result._coinsAmount.ToString("N0") + (fromStore ? " (store)" : string.Empty));
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.coinStorePostPurchase, window =>
		{
			PostPurchaseDialog dialog = (PostPurchaseDialog)window;
			dialog.Set(result._coinsAmount, (float)result._vipPoints._points, package.gemAmount, package.loyaltyStars, package.numCards);
			if (onShow != null)
			{
				onShow(window);
			}
		});
	}

	public void ShowPiggyBankWindow()
	{
		throw new NotImplementedException();
	}

	public void ShowGiftBoxWindow()
	{
		throw new NotImplementedException();
	}

	public void ShowGoldPass()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The trophy window: each trophy's progress, the season's prize and the time left.
	/// </summary>
	public void ShowCollectableCardWindow()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.collectableCardWindow);
	}

	/// <summary>
	/// The window revealing the cards last granted. A purchase's cards go ahead of the windows
	/// waiting; as a card pack, the cards show after a tap on the pack.
	/// </summary>
	public void ShowTrophyCardGrantWindow(bool fromPurchase = false, bool useCardPackButton = false)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.trophyCardGrantWindow,
			window => ((TrophyCardGrantWindow)window)._useCardPackButton = useCardPackButton,
			BusyBehaviour.Queue, fromPurchase ? 1 : 0);
	}

	/// <summary>
	/// The trophy cards tutorial; with giveCards, the cards granted follow it as a card pack. On top
	/// of a full screen window, the black layer goes to the sorting layer and order given until the
	/// tutorial closes.
	/// </summary>
	public void ShowTrophyCardTutorialWindow(bool onTop = false, bool giveCards = true, string sortingLayer = null, int order = 0)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.trophyCardTutorial, window =>
		{
			var tutorial = (TrophyCardTutorialWindow)window;
			tutorial._onTop = onTop;
			tutorial._giveCards = giveCards;
			if (onTop)
			{
				SetBlackLayerOrder(sortingLayer, order);
			}
		});
	}

	public void ShowVIPMainWindow(Action onHide, FullScreenWindow.TransitionType transition)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The VIP promo's daily reward dialog; asked again while it is up or waiting, it stays one.
	/// </summary>
	public void ShowVipPromoReward()
	{
		if (VipPromoRewardDialog.instance != null)
		{
			return;
		}

		string path = GameSettings.instance._footprint.vipPromoReward;
		WindowManager.instance.RemoveFromQueue(path);
		WindowManager.instance.TryShowWindow(path);
	}

	/// <summary>
	/// The completed quest's reward screen, queued behind any window on screen.
	/// </summary>
	public void ShowQuestRewardScreen(Quest quest)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questRewardScreen, window =>
		{
			((QuestRewardScreen)window).Init(quest);
		}, BusyBehaviour.Queue);
	}

	/// <summary>
	/// The new game unlocked screen for a theme a level-up opened, queued behind the windows up:
	/// its card, and the buttons to play it now (in the scatter flow only "continue").
	/// </summary>
	public void ShowNewGameUnlocked(SlotMachineLobbyConfig theme, bool scatterFlow)
	{
		FC.Debug.Log("UiManager.ShowNewGameUnlocked: " + theme._id);
		ShowUnlockedScreen(screen => screen.Set(theme._id, scatterFlow, string.Empty, true));
	}

	/// <summary>
	/// The pinata of the rank unlocked by a level-up; without showWindow it unlocks unannounced.
	/// </summary>
	public void ShowNewPinataUnlocked(int rank, bool showWindow)
	{
		FC.Debug.Log("UiManager.ShowNewPinataUnlocked: rank " + rank + (showWindow ? string.Empty : " (no window)"));
		if (showWindow)
		{
			ShowUnlockedScreen(screen => screen.Set(rank, false));
		}
	}

	public void ShowTournamentsUnlocked(bool scatterFlow)
	{
		FC.Debug.Log("UiManager.ShowTournamentsUnlocked");
		ShowUnlockedScreen(screen => screen.InitTournamentsUnlocked(scatterFlow));
	}

	/// <summary>
	/// The quest difficulty (chest) the level reached opened.
	/// </summary>
	public void ShowChestUnlocked(QuestChestInfo info)
	{
		FC.Debug.Log("UiManager.ShowChestUnlocked: " + info._name);
		ShowUnlockedScreen(screen => screen.InitChestUnlock(info));
	}

	/// <summary>
	/// The next quest plays at max bet for free.
	/// </summary>
	public void ShowFreeMaxBetEarned()
	{
		FC.Debug.Log("UiManager.ShowFreeMaxBetEarned");
		ShowUnlockedScreen(screen => screen.InitFreeMaxBet());
	}

	void ShowUnlockedScreen(Action<NewGameUnlockedScreen> init)
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.newGameUnlockedScreen, window => init((NewGameUnlockedScreen)window), BusyBehaviour.Queue);
	}
}
