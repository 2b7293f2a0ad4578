/*
 * Shows a window announcing something newly unlocked: a theme, a pinata, a quest chest tier,
 * tournaments or a free max bet quest. A caller picks one of the Set or Init methods, and each one
 * activates its own root object and, where it has a removeButtons flag, shows either its button
 * row or the continue text. The button handlers queue a hide callback and then hide the window,
 * and that callback moves to the lobby. A theme unlock can load a lobby card asynchronously and
 * place copies under the card root, and OnDisable destroys those copies and unloads the title
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewGameUnlockedScreen : WindowV2
{
	private const string DEFAULT_TEXT = "New Machine\nUnlocked!";
	private const string GOLD_TEXT = "Gold Quests";
	private const string DIAMOND_TEXT = "Diamond Quests";
	private const string UNLOCK_TEXT = "Get better rewards when you\nplay on {0} Quests!";

	public GameObject _rootTheme;
	public GameObject _rootPinata;
	public GameObject _rootQuest;
	public GameObject _rootTournaments;

	// Common.
	public TextBoxProxy _text;
	public Image _image;
	public Transform _lobbyCardRoot;

	// Pinata.
	public Image _pinataImage;
	public Sprite[] _pinataSprites;

	// Unlock theme.
	private Sprite _themeSprite;
	private string _unlockedTheme;
	private GameObjectLoadingRequest _lobbyCardRequest;
	private ThemeSelectorCard _lobbyCard;
	private Transform _lobbyCardBorder;

	// Unlock quest.
	public TextBoxProxy _questTitle;
	public TextBoxProxy _unlockText;
	public GameObject[] _unlockChests;

	// Roots.
	public GameObject _themeButtonRoot;
	public GameObject _pinataButtonRoot;
	public GameObject _tournamentsButtonRoot;
	public GameObject _continueText;
	public GameObject _freeMaxBetRoot;
	public GameObject _changeMachineButton;
	public GameObject _groundImageRoot;

	public static bool _finished;
	public static NewGameUnlockedScreen instance;

	void Awake()
	{
		// Each screen that awakes overwrites the static reference, so it points at the most
		// recently awakened one.
		instance = this;
	}

	public void PlayNowOnClick(bool pinata)
	{
		if (pinata)
		{
			// Callbacks are added before TryHide so they run once the hide completes; both go to
			// the lobby only from outside it.
			AddOnHideCallback(PinataPlayNow);
		}
		else
		{
			AddOnHideCallback(PlayThemeOnClose);
		}
		// The quest overview screen is dropped from the window queue before this window hides.
		WindowManager.instance.RemoveFromQueue(GameSettings.instance._footprint.questOverviewScreen);
		TryHide(false);
	}

	public void CancelOnClick()
	{
		TryHide(false);
	}

	public void CloseAndStartFreeMaxBetQuest()
	{
		// The quest is started first, and the timed quest screen is shown only after this window
		// has hidden.
		QuestManager.instance.StartQuestForLevel();
		AddOnHideCallback( (WindowV2 window) =>
		{
			QuestManager.instance.ShowTimedQuestScreen();
		});

		TryHide(false);
	}

	private void PlayThemeOnClose(WindowV2 window)
	{
		// Inside the lobby nothing happens, so the unlocked theme is not queued as the next one to
		// play.
		if (!UiManager.IsInLobby())
		{
			UILobby.instance.SetNextThemeToPlay(_unlockedTheme, true);
			UILobbyMap._showLevelUp = false;
			GoToLobby();
		}
	}

	private void PinataPlayNow(WindowV2 window)
	{
		if (!UiManager.IsInLobby())
		{
			GoToLobby();
		}
	}

	private void GoToLobby()
	{
		UiManager.instance._lastState = UiState.Lobby;
		UiManager.instance.ShowLobby(true);
	}

	public void Set(string themeId, bool removeButtons, string mainText = "", bool showLobbyCard = false)
	{
		// An empty themeId returns before any root is activated, leaving the window without
		// content.
		if (themeId == string.Empty)
		{
			return;
		}

		_rootTheme.SetActive(true);
		_unlockedTheme = themeId;

		if (_text != null)
		{
			// An empty mainText falls back to the two-line default headline.
			_text.text = mainText == string.Empty ? DEFAULT_TEXT : mainText;
		}

		_themeSprite = ResourcesHelper.LoadUnlockTitle(_unlockedTheme);
		if (_themeSprite != null)
		{
			_image.sprite = _themeSprite;
			_image.color = Color.white;
			_image.SetNativeSize();
		}
		else
		{
			if (_image != null)
			{
				// With no title sprite the image is made fully transparent rather than
				// deactivated.
				_image.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			}
		}

		if (showLobbyCard)
		{
			string cardName = GameSettings.instance._lobby.GetLobbyCardResourceName(_unlockedTheme);
			// A new load is requested only when none is pending; OnLobbyCardResourceLoaded clears
			// the request, so calling Set again during a load does not start a second one.
			if (_lobbyCardRequest == null)
			{
				_lobbyCardRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(cardName, false, OnLobbyCardResourceLoaded, null, true);
			}
		}

		// The exclamation plays only when _isLights is set and a reel spin manager exists.
		if (GameSettings.instance._isLights && ReelSpinManager.instance != null)
		{
			ReelSpinManager.instance._audio.PlayRandomExclamation(2.0f);
		}

		if (removeButtons)
		{
			_themeButtonRoot.SetActive(false);
			_continueText.SetActive(true);
		}
		else
		{
			_themeButtonRoot.SetActive(true);
			_continueText.SetActive(false);
		}
	}

	public void Set(int pinataRank, bool removeButtons)
	{
		// pinataRank indexes the sprite array directly; a null entry is logged and leaves the
		// previous sprite in place.
		Sprite pinataSprite = _pinataSprites[pinataRank];
		if (pinataSprite == null)
		{
			FC.Debug.LogError("NewGameUnlockedScreen.Set: No sprite for pinata rank: " + pinataRank);
		}
		else
		{
			_pinataImage.sprite = pinataSprite;
		}
		_rootPinata.SetActive(true);

		if (removeButtons)
		{
			_pinataButtonRoot.SetActive(false);
			_continueText.SetActive(true);
		}
		else
		{
			_pinataButtonRoot.SetActive(true);
			_continueText.SetActive(false);
		}
	}

	public void InitChestUnlock(QuestChestInfo chestInfo)
	{
		// Id 1 gets the Gold title and any other id gets the Diamond title, and only id 2 shrinks
		// it to size 68.
		if (chestInfo._id == 1)
		{
			_questTitle.text = GOLD_TEXT;
		}
		else
		{
			_questTitle.text = DIAMOND_TEXT;

			// Since Diamond Quests is too big, resize the text when it shows.
			if (chestInfo._id == 2)
			{
				_questTitle.Size = 68;
			}
		}

		// The chest name fills {0}; for example a name of "Gold" gives "Get better rewards when
		// you\nplay on Gold Quests!".
		_unlockText.text = string.Format(UNLOCK_TEXT, chestInfo._name);

		// The chest id also indexes _unlockChests, so id 2 activates element 2.
		_unlockChests[chestInfo._id].SetActive(true);
		_rootQuest.SetActive(true);
	}

	public void InitTournamentsUnlocked(bool removeButtons)
	{
		_rootTournaments.SetActive(true);

		if (removeButtons)
		{
			_tournamentsButtonRoot.SetActive(false);
			_continueText.SetActive(true);
		}
		else
		{
			_tournamentsButtonRoot.SetActive(true);
			_continueText.SetActive(false);
		}
	}

	public void InitFreeMaxBet()
	{
		// Back clicks no longer close this window.
		_tryCloseFromBackClick = false;
		_freeMaxBetRoot.SetActive(true);
		_groundImageRoot.SetActive(false);

		// If the user doesn't have the capability to change the machine, then disabled to change machine button.
		HashSet<string> usermachines = DataPersister.instance._data.unlockedMachines;
		// With exactly one unlocked machine there is nothing to switch to, so the change machine
		// button is hidden.
		if (usermachines.Count == 1)
		{
			_changeMachineButton.SetActive(false);
		}
	}

	void OnDisable()
	{
		// Releases what Set and the card load created: the title sprite and the instantiated card
		// and border.
		Resources.UnloadAsset(_themeSprite);

		if (_lobbyCard != null)
		{
			Destroy(_lobbyCard.gameObject);
		}

		if (_lobbyCardBorder != null)
		{
			Destroy(_lobbyCardBorder.gameObject);
		}
	}

	private void OnLobbyCardResourceLoaded(GameObject go)
	{
		ThemeSelectorCard prefabCard = go.GetComponent<ThemeSelectorCard>();

		// Instantiate the border if this is not the Slots Vacation event machine.
		if (!GameSettings.instance._isSlotsVacation)
		{
			Transform border = prefabCard._border;
			if (border != null)
			{
				_lobbyCardBorder = FCUtils.InstantiateAsChild(border.transform, _lobbyCardRoot);
				if (_lobbyCardBorder != null)
				{
					MakeStatic(_lobbyCardBorder.gameObject);
				}
			}
		}

		_lobbyCard = FCUtils.InstantiateAsChild(prefabCard.transform, _lobbyCardRoot).GetComponent<ThemeSelectorCard>();
		if (_lobbyCard != null) 
		{
			MakeStatic(_lobbyCard.gameObject);
		}

		// Clearing the request lets a later Set call load a card again.
		_lobbyCardRequest = null;
	}

	// Set 3D objects to UI.
	// Set sorting layer to FSW and order of 1 those UI objects.
	public void MakeStatic(GameObject go)
	{
		// Passing true includes inactive children, so renderers that are switched on later also
		// get the layer and order.
		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers)
		{
			if (r != null)
			{
				r.sortingLayerName = "FSW";
				r.sortingOrder = 1;
			}
		}
	}
}
