/*
 * Loads a theme's lobby card art into a tile, either from local resources through an asynchronous
 * loader or from a downloaded asset bundle, then adds a border, tags, mastery stars, a progressive
 * jackpot counter and an optional animation rotator. The _cleared flag is the central state:
 * SetTileInitial and ClearTile set it true, SetTileArt sets it false, and every theme load
 * callback checks it together with _loadingAborted so that loads arriving after a clear or a theme
 * change are dropped. Clicks go through OnPointerClick, which rejects them while the tile is
 * cleared, still showing its placeholder, locked, or blocked by lobby or UI state. Otherwise it
 * either starts a theme download through DownloadThemeIfNeeded or goes straight to
 * PlayButtonClickedDownload, which locks the lobby and asks UiManager to load the slot machine.
 * Download callbacks drive the status animation that ShowStatus creates and HideStatus removes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Handles click, press and drop events from the event system; OnDrop turns a short drag into a
/// click on wide screens, and OnPointerDown decides whether the next click is blocked by scroll
/// speed.
/// </summary>
public class UITileNew
	: MonoBehaviour
	, IPointerClickHandler
	, IPointerDownHandler
	, IDropHandler
{
	/// <summary>
	/// Shared id for both SlideIn tweens, so OnDestroy can kill all of this tile's slide tweens
	/// with one DOTween.Kill call.
	/// </summary>
	private const string TILE_TWEEN_TAG = "tile slide in";

	public Button _button;
	public GameObject _placeholderCard;
	public RectTransform _animationRoot;

	public ThemeSelectorCardRotator _rotatorOverride;
	public GameObject _tournamentNode;
	public LobbyTileBorder _changeableBorder;
	/// <summary>
	/// When true, Awake neither subscribes to lobby sibling-order events nor applies the lobby
	/// scale, and the lobby's loaded-tile counter is left untouched on load and clear.
	/// </summary>
	public bool _notInLobby = false;

	/// <summary>
	/// Makes Awake treat the tile as an unlocked promo tile instead of starting it locked.
	/// </summary>
	[SerializeField]
	private bool _forcePromo = false;

	/// <summary>
	/// When set, its lobby card text replaces the card's own tag line on the changeable border.
	/// </summary>
	public Quest _quest;

	private GameObject _themeTagGO;
	private GameObject _secondaryTagGO;
	private GameObject _masteryStars;
	private UILobby _lobby;
	private Transform _border;
	/// <summary>
	/// Pending resource load. While it is non-null, SetThemeTileArt refuses to start another load
	/// and ClearTile returns early to wait for the callback.
	/// </summary>
	private GameObjectLoadingRequest _goRequest;
	private DownloadRequestCallbackGroup _callbacks;
	/// <summary>
	/// Download request whose asset bundle this tile is using; it is released through
	/// DoneWithAssetBundle in ClearTile, or right away when a bundle arrives for a tile that no
	/// longer matches.
	/// </summary>
	private DownloadRequest _dlRequest;
	public Action<float> _downloadStatusUpdate;
	public SlotMachineLobbyConfig _theme { get; set; }
	public ThemeSpecificSettings _settings { get; set; }
	public ThemeSelectorCard _lobbyCard { get; private set; }
	public ThemeSelectorCardRotator _rotator { get; set; }
	public bool _isPromo { get; set; }
	public int _siblingIndex { get; set; }
	public Transform _t { get; private set; }		// don't want to mess with the transform order, so cache it
	public bool _addToQueue { get; set; }
	public bool _enterAfterArtLoad { get; set; }
	public bool _fromTournament { get; set; }
	public DownloadAnimationControllerBase _downloadAnimation { get; set; }
	/// <summary>
	/// True from the moment DownloadThemeIfNeeded starts a download until its success or error
	/// callback; while it is set, a click only shows the status animation.
	/// </summary>
	public bool _waitingForDownload { get; protected set; }
	private bool _isVisible;

	/// <summary>
	/// Backing field for _isLocked; Awake sets it, and ResetLockedStatus recomputes it whenever art
	/// is applied.
	/// </summary>
	private bool _locked;
	public virtual bool _isLocked {
		get { return _locked; }
		set
		{
			_locked = value;
		}
	}

	/// <summary>
	/// Records whether this tile turned on UiManager's state-transition flag, so the click path
	/// sets it only once and the download callbacks turn it off only once.
	/// </summary>
	private bool _inStateTransition = false;

	/// <summary>
	/// Set by OnPointerDown when the lobby was scrolling faster than the high-speed threshold; the
	/// following click is ignored.
	/// </summary>
	private bool _speedLocked = false;
	/// <summary>
	/// True while no card art is instantiated and the placeholder is shown; load callbacks require
	/// it, and ResetTag, SetMasteryStars and ShowStatus do nothing while it is set.
	/// </summary>
	private bool _cleared = false;
	public bool IsCleared { get { return _cleared; } }

	/// <summary>
	/// Set by ClearTile so load callbacks that arrive afterwards are ignored; each new load resets
	/// it.
	/// </summary>
	private bool _loadingAborted = false;

	/// <summary>
	/// False until the first tournament list update is handled; until then SetTileArt asks the card
	/// to show the jackpot counter regardless.
	/// </summary>
	private bool _doneProgressiveSetup;
	/// <summary>
	/// Kept so that a rotator created in SetTileArt after ToggleAnimationAllowed(true) starts
	/// rotating at once.
	/// </summary>
	private bool _canAnimate = false;
	/// <summary>
	/// Time of the last accepted pointer-down, used by OnDrop to reject a drop that follows a press
	/// too closely.
	/// </summary>
	private float _lastClickTime;
	/// <summary>
	/// Position given by the lobby in SetTileInitial; it picks the rotator slot and is stored as
	/// the lobby's last theme index on entry.
	/// </summary>
	private int _order;

	/// <summary>
	/// Tiles carrying these primary tags ignore pointer-down handling and never open the key dialog
	/// on click.
	/// </summary>
	private List<ThemeSelectorTags.TagType> _nonClickableTags = new List<ThemeSelectorTags.TagType>()
	{
		ThemeSelectorTags.TagType.ComingSoon,
		ThemeSelectorTags.TagType.UnlockLevel
	};

	#region Initialization

	/// <summary>
	/// Caches the transform and decides the starting lock state; a promo tile starts unlocked, any
	/// other tile starts locked until ResetLockedStatus runs after its art loads.
	/// </summary>
	private void Awake()
	{
		_t = base.transform;
		_lobby = UILobby.instance;

		if(_forcePromo)
		{
			_isPromo = true;
			_locked = false;
		}
		else
		{
			LobbyConfig config = GameSettings.instance._lobby;
			_locked = true;

			if(!_notInLobby)
			{
				_lobby.OnSiblingOrderChanged += onSiblingOrderChanged;

				// The 1.6 aspect-ratio split chooses between the two custom scale settings; each
				// is applied only when its own use flag is on.
				if(Brain._aspectRatio >= 1.6f)
				{
					if(config._useCustomScale)
					{
						_t.localScale = config._customScale;
					}
				}
				else
				{
					if(config._useCustomScaleTablet)
					{
						_t.localScale = config._customScaleTablet;
					}
				}
			}
		}
	}

	/// <summary>
	/// Handle of a running ToggleJackpotTagCor; OnSetProgressive stops it when one is set.
	/// </summary>
	private Coroutine _jackpotCor = null;

	/// <summary>
	/// Runs after Awake, so _t is already cached; the sibling index read here seeds the mask id in
	/// SetTileArt until onSiblingOrderChanged updates it.
	/// </summary>
	private void Start()
	{
		_siblingIndex = _t.GetSiblingIndex();
		_doneProgressiveSetup = false;

		TournamentDataManager.instance.TournamentListUpdated += TournamentsUpdated;
	}

	public void SetVisibleStatus(bool status)
	{
		_isVisible = status;
		if(_animationRoot != null)
		{
			_animationRoot.gameObject.SetActive(status);
		}
	}

	/// <summary>
	/// Handles one tournament list update only, since it unsubscribes itself. If art is already
	/// loaded it applies the progressive tournament now; afterwards SetTileArt stops forcing the
	/// jackpot counter on.
	/// </summary>
	private void TournamentsUpdated(Tournament[] tournaments)
	{
		if(_theme != null && _lobbyCard != null && !_theme._forceNoJackpot)
		{
			SetProgressive(TournamentDataManager.instance.TryGetProgressiveTournament(_theme._id));
		}

		TournamentDataManager.instance.TournamentListUpdated -= TournamentsUpdated;
		_doneProgressiveSetup = true;
	}

	/// <summary>
	/// Binds the tile to a theme and marks it cleared, the state SetThemeTileArt needs before it
	/// will load. The object is renamed to the theme id, which is what the click log and error
	/// messages print.
	/// </summary>
	public void SetTileInitial(SlotMachineLobbyConfig theme, ThemeSpecificSettings settings, LobbyCardSettings cardSettings, int order)
	{
		_theme = theme;
		_settings = settings;
		_cleared = true;
		_order = order;
		_inStateTransition = false;

		gameObject.name = _theme._id;
	}

	/// <summary>
	/// Returns true when a load was started. It returns false when a load or bundle is already in
	/// flight, when the tile is not cleared, or when a local request handle is still held. The
	/// download path is taken when _theme._DlLobby is set.
	/// </summary>
	public bool SetThemeTileArt()
	{
		if((_goRequest != null && _goRequest._coroutine != null) || _dlRequest != null)
			return false;

		// Cleared before the cleared check, so a refused call still removes the tile from the
		// queue flag.
		_addToQueue = false;
		if(!_cleared)
			return false;

		_loadingAborted = false;
		if(_theme != null && !_theme._DlLobby)
		{
			var fileName =
				GameSettings.instance._lobby
					.GetLobbyCardResourceName(_theme._id, null);

			// Only load once
			if(_goRequest == null)
			{
				_goRequest =
					AsynchronousLoadingManager._instance
						.RequestGameObjectLoad(fileName, false, OnLobbyCardResourceLoaded);
				// A request that is not loading has already finished or failed; dropping the
				// handle keeps it from blocking the next SetThemeTileArt or ClearTile.
				if(!_goRequest._loading)
				{
					_goRequest = null;
				}
				return true;
			}
		}
		else
		{
			// Two-stage callbacks: a finished download loads its asset bundle, and a loaded bundle
			// starts the async card load. Each stage checks that the request's theme still
			// matches, that loading was not aborted and that the tile is still cleared, because
			// the tile may have been reused or cleared while waiting.
			DownloadRequestCallbackGroup callbacks = new DownloadRequestCallbackGroup();
			callbacks._successCb =
				(request) => {
					if(_theme._id == request._theme &&
					   !_loadingAborted &&
					   _cleared)
					{
						_dlRequest = request;
						request.LoadAssetBundle(DownloadRequestSource.ThemeSelector);
					}
					return true;
				};
			callbacks._assetBundleLoadedCb = (request) => {
				if(_theme._id == request._theme &&
				   !_loadingAborted &&
				   _cleared)
				{
					_dlRequest = request;
					StartCoroutine(LoadCardFromAssetBundleAsync());
				}
				else
				{
					// A bundle that arrives for a stale request is released at once so it is not
					// kept loaded.
					request.DoneWithAssetBundle(DownloadRequestSource.ThemeSelector);
					_dlRequest = null;
				}
			};
			DownloadManager.instance.DownloadLobbyCard(_theme._id, DownloadRequestSource.ThemeSelector, callbacks, 0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The asset name is built from the lower-cased id, so a theme id "ABC" loads "lobbycard-abc".
	/// The same checks as the callbacks are repeated after the yield, since the tile can be cleared
	/// or reused while the asset loads.
	/// </summary>
	private IEnumerator LoadCardFromAssetBundleAsync()
	{
		string requestFile = string.Format("lobbycard-{0}", _theme._id.ToLower());
		AssetBundleRequest lobbyCardRequest = _dlRequest._assetBundle.LoadAssetAsync(requestFile);
		yield return lobbyCardRequest;

		if(_dlRequest != null &&
		   _theme._id == _dlRequest._theme &&
		   !_loadingAborted &&
		   _cleared)
		{
			OnLobbyCardResourceLoaded(lobbyCardRequest.asset as GameObject);
		}
	}

	/// <summary>
	/// Shared completion point for both theme load paths. _goRequest is cleared in both branches,
	/// so a later SetThemeTileArt or ClearTile no longer treats a load as in flight.
	/// </summary>
	private void OnLobbyCardResourceLoaded(GameObject go)
	{
		if(_loadingAborted || _cleared == false)
		{
			FC.Debug.LogWarningFormat("UITileNew.SetThemeTileArt: Not running SetTileArt ({0}), _loadingAborted == {1} || _cleared == {2}",
				_isPromo ? "PromoCard" : _theme._id,
				_loadingAborted,
				_cleared);
		}
		else
		{
			ThemeSelectorCard themeSelectorCard = go.GetComponent<ThemeSelectorCard>();
			SetTileArt(themeSelectorCard);
                
			ThemeSelectorCardViewSwitcher viewSwitcher = go.GetComponent<ThemeSelectorCardViewSwitcher>();
			if(viewSwitcher != null)
			{
				viewSwitcher.InitFromSettings(GameSettings.instance.GetLobbyCardSettings(_theme._id));
			}
		}
               
		_goRequest = null;
	}

	/// <summary>
	/// Promo path: marks the tile as a cleared promo tile so SetTileArt can run. The resource name
	/// uses the id exactly as given, without lower-casing.
	/// </summary>
	public void SetPromoTileArt(string themeId, int order)
	{
		_isPromo = true;
		_loadingAborted = false;
		_cleared = true;
	     var fileName = string.Format("lobbycard-{0}", themeId);
		_goRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(fileName, false, OnPromoCardResourceLoaded);
	}

	/// <summary>
	/// Unlike OnLobbyCardResourceLoaded, this applies the art without checking _loadingAborted or
	/// _cleared.
	/// </summary>
	private void OnPromoCardResourceLoaded(GameObject go)
	{
		ThemeSelectorCard lobbyCard = go.GetComponent<ThemeSelectorCard>();
		SetTileArt(lobbyCard);

		_goRequest = null;
	}

	/// <summary>
	/// Label used only in the error log when the card prefab is missing.
	/// </summary>
	private string ThemeId
	{
		get
		{
			if (_isPromo)
			{
				return "Promo";
			}
			else if (_theme != null)
			{
				return _theme._id;
			}
			else
			{
				return "NULL";
			}
		}
	}

	/// <summary>
	/// Instantiates the border and card under _animationRoot and wires up every per-card
	/// decoration. Sibling order matters: the card is moved first and then the border is moved
	/// first, so the border ends at index 0 behind the card at index 1, and an existing tag is
	/// moved last to draw on top.
	/// </summary>
	private void SetTileArt(ThemeSelectorCard prefab)
	{
		if(prefab == null)
		{
			FC.Debug.LogError("Lobby card is null " + gameObject.name + ": " + ThemeId);
			return;
		}

		Transform borderPrefab = prefab._border;
		// With _isSlotsVacation set, a border loaded by resource name replaces the prefab's own
		// border.
		if(GameSettings.instance._isSlotsVacation)
		{
			borderPrefab = Resources.Load("sv-generic-border", typeof(Transform)) as Transform;
		}

		if(borderPrefab != null)
		{
			_border = FCUtils.InstantiateAsChild(borderPrefab.transform, _animationRoot, true);
		}

		Transform instantiatedPrefab = FCUtils.InstantiateAsChild(prefab.transform, _animationRoot, true);
		_lobbyCard = instantiatedPrefab.GetComponent<ThemeSelectorCard>();
		instantiatedPrefab.SetAsFirstSibling();

		if(_border != null)
		{
			_border.SetAsFirstSibling();
		}
	
		if(_changeableBorder != null)
		{
			_changeableBorder.SetUpBorder(_isPromo);
			_changeableBorder.SetTagLineText(_quest != null ?  _quest.GetLobbyCardText() : _lobbyCard._tagLine);
		}

		if(_themeTagGO != null)
		{
			_themeTagGO.transform.SetAsLastSibling();
		}

		if(!_isPromo)
		{
			if(_theme._forceNoJackpot)
			{
				SetProgressive(null);
			}
			else
			{
				var tournament = TournamentDataManager.instance.TryGetProgressiveTournament(_theme._id);
				// The second argument stays true until the first tournament list update has been
				// handled, so the counter is shown before tournament data exists.
				SetProgressive(tournament, !_doneProgressiveSetup);

				// With no live tournament, amounts preserved in the persisted log are used;
				// jackpotAmounts is indexed directly, so it needs an entry for every theme found
				// in jackpotThemeToKey.
				if (tournament == null && DataPersister.instance != null && DataPersister.instance._log != null)
				{
					// try the preserved amount!
					var log = DataPersister.instance._log;
					if (log.jackpotThemeToKey != null && log.jackpotThemeToKey.ContainsKey(_theme._id))
					{
						var jackpotKey = log.jackpotThemeToKey[_theme._id];
						var jackpotAmount = log.jackpotAmounts[_theme._id];

						SetProgressive(jackpotKey, jackpotAmount);
					}
				}
			}
		}

		if(!GameSettings.instance._isSlotsVacation && _lobby._config._animatedCards)
		{
			ThemeSelectorCard card = _lobbyCard.GetComponent<ThemeSelectorCard>();
			if(card != null && card._mask != null)
			{
				// Gives each of eight neighbouring tiles a distinct single-bit mask id from 1 to
				// 128: sibling index 10 gives 10 % 8 = 2, then 2^2 = 4.
				var uniqueId = _siblingIndex % 8;
				uniqueId = (int)Mathf.Pow(2, uniqueId);
				card._mask.SetUniqueId(uniqueId, uniqueId);			
			}

			if(_lobby._config._disableCardsAnimationRotations == false && !_isPromo)
			{
				if(_rotatorOverride != null)
				{
					_rotator = _rotatorOverride;
				}
				else if((card != null) && (card._animationRoot != null))
				{
					_rotator = card._animationRoot.gameObject.AddComponent<ThemeSelectorCardRotator>();
					_rotator.FillArrays(card.gameObject);
				}

				if(_rotator != null)
				{
					int cardsPerAnimationRotation = _lobby._cardsPerAnimationRotation;
					// Spreads cards over rotation slots, e.g. order 7 with 3 cards per rotation
					// gives slot 1; the setting must be non-zero, since integer modulo by zero
					// throws.
					_rotator._index = _order % cardsPerAnimationRotation;
					_rotator.tile = this;
					_rotator.SetState(false);
					if(_canAnimate)
					{
						_rotator.ToggleRotation(true);
					}
				}
			}
		}

		// From here the tile counts as loaded. The lobby counter increment must stay paired with
		// the decrement in ClearTile, which is why both skip promo and non-lobby tiles.
		HidePlaceholder();
		_cleared = false;
		_addToQueue = false;
		if(!_isPromo && !_notInLobby)
		{
			_lobby._tilesLoaded++;
		}

		ResetLockedStatus();
		SetMasteryStars();

		// Tags depend on unlock and key data, so they are built only once tuning data is present.
		if(TuningDataManager.instance._tuningDataDownloaded)
		{
			ResetTag();
		}

		if(_tournamentNode != null)
		{
			_tournamentNode.SetActive(true);
		}

		// Visibility is only ever switched on here, based on the current screen position; a tile
		// already visible is left alone.
		if(!_isVisible)
		{
			SetVisibleStatus(!IsTileOffScreen());
		}

		// A click that was held back until the art was ready is replayed now; a null event skips
		// the right-button check in OnPointerClick.
		if(_enterAfterArtLoad)
		{
			_enterAfterArtLoad = false;
			OnPointerClick(null);
		}
	}

	private void onSiblingOrderChanged()
	{
		_siblingIndex = _t.GetSiblingIndex();
	}

	#endregion

	#region Update

	private void Update()
	{

	}

	#endregion

	#region Custom methods

	/// <summary>
	/// Stores the permission so a rotator created later in SetTileArt honours it, and switches an
	/// existing rotator at once.
	/// </summary>
	public void ToggleAnimationAllowed(bool state)
	{
		if(state)
		{
			_canAnimate = true;
			if(_rotator != null)
			{
				_rotator.ToggleRotation(true);
			}
		}
		else
		{
			_canAnimate = false;
			if(_rotator != null)
			{
				_rotator.ToggleRotation(false);
			}
		}
	}

	/// <summary>
	/// The prefab must have a Button. Its onClick event object itself is assigned, so both buttons
	/// then share the same listener list.
	/// </summary>
	public void ReplacePromoTileArt(GameObject promoArtPrefab)
	{
		var btn = promoArtPrefab.GetComponent<Button>();
		_button.onClick = btn.onClick;
	}

	/// <summary>
	/// Teardown is ordered. With a local load in flight, it only sets the abort flag, stopping the
	/// load when the lobby is hiding, and returns so the callback can still release the loader. A
	/// held bundle is released before the cleared check, so a second call on a cleared tile still
	/// frees it. The rest runs once per loaded state and mirrors SetTileArt, including the lobby
	/// counter decrement.
	/// </summary>
	public void ClearTile(bool hidingLobby = false, bool clearUnusedResources = true)
	{
		_loadingAborted = true;

		if(_goRequest != null)
		{
			if(hidingLobby)
			{
				AsynchronousLoadingManager._instance.StopGameObjectLoad(_goRequest);
				_goRequest = null;
			}

			// NOTE: Keep waiting for this request to complete so we can release
			// the asset loader

			return;
		}
		else if(_dlRequest != null)
		{
			_dlRequest.DoneWithAssetBundle(DownloadRequestSource.ThemeSelector, clearUnusedResources);
			_dlRequest = null;
		}

		if(_cleared) 
			return;

		// A card that is being shown in the loading screen is not destroyed here.
		if(_lobbyCard != null && !_lobbyCard._inLoadingScreen)
		{
			DestroyLobbyCard();
		}

		if(_themeTagGO != null)
		{
			UnityEngine.Object.Destroy(_themeTagGO);
			_themeTagGO = null;
		}

		if(_secondaryTagGO != null)
		{
			UnityEngine.Object.Destroy(_secondaryTagGO);
			_secondaryTagGO = null;
		}

		if(_border != null)
		{
			UnityEngine.Object.Destroy(_border.gameObject);
			_border = null;
		}

		if(_masteryStars != null)
		{
			UnityEngine.Object.Destroy(_masteryStars);
			_masteryStars = null;
		}

		if(_tournamentNode != null)
		{
			_tournamentNode.SetActive(false);
		}

		if(_rotator != null)
		{
			_rotator.ToggleRotation(false);
			_rotator = null;
		}

		ShowPlaceholder();
		_cleared = true;
		_addToQueue = false;
		if(!_isPromo && !_notInLobby)
		{
			_lobby._tilesLoaded--;
		}
		_inStateTransition = false;
		_canAnimate = false;

		HideStatus();
	}

	/// <summary>
	/// Clears only when art is still present, so the lobby counter is decremented exactly once.
	/// Tweens are killed with completion, so a last tile's OnComplete still resets the lobby entry
	/// flag.
	/// </summary>
	private void OnDestroy()
	{
		if(_cleared == false)
		{
			ClearTile(false, true);
		}

		_lobby.OnSiblingOrderChanged -= onSiblingOrderChanged;
		DOTween.Kill(TILE_TWEEN_TAG, true);
	}

	/// <summary>
	/// Requires _lobbyCard to be set; ClearTile checks this before calling.
	/// </summary>
	public void DestroyLobbyCard()
	{
		UnityEngine.Object.Destroy(_lobbyCard.gameObject);
		_lobbyCard = null;
	}

	public void HidePlaceholder()
	{
		if(_placeholderCard != null)
		{
			_placeholderCard.SetActive(false);
		}
	}

	public void ShowPlaceholder()
	{
		if(_placeholderCard != null)
		{
			_placeholderCard.SetActive(true);
		}
	}

	/// <summary>
	/// Promo tiles are always unlocked. Coming-soon themes keep their current value, which is
	/// locked from Awake. Otherwise the tile unlocks if the save data, an active promo or the VIP
	/// all-themes flag allows the machine.
	/// </summary>
	public void ResetLockedStatus()
	{
		if(_isPromo)
		{
			_locked = false;
			return;
		}

		if(_theme._TagType == ThemeSelectorTags.TagType.ComingSoon ||
		   _theme._SecondaryTagType == ThemeSelectorTags.TagType.ComingSoon)
		{
			return;
		}

		if(DataPersister.instance._data.IsMachineUnlocked(_theme._id) ||
		   PromoManager.IsThemeUnlocked(_theme._id) ||
		   Brain.instance._vipManagerModel.AllThemesUnlocked)
		{
			_locked = false;
		}
		else
		{
			_locked = true;
		}
	}

	public void ResetQuestLine()
	{
		if(_changeableBorder != null && _lobbyCard != null)
		{
			_changeableBorder.SetTagLineText(_quest != null ? _quest.GetLobbyCardText() : _lobbyCard._tagLine);
		}
	}

	/// <summary>
	/// Builds the tags and button state from the lock state. An unlocked tile gets no primary tag
	/// and full colour; a coming-soon tile is disabled and greyed. Otherwise the level and key
	/// gates are checked. If both fail, the tag type becomes NeedsMoreKeys but keeps the level text
	/// and user data: at level 5 with unlock level 10 and 1 of 3 keys, the tag is NeedsMoreKeys
	/// with "Unlock at Level 10" and userData 10.
	/// </summary>
	public void ResetTag()
	{
		if(_isPromo || _cleared)
		{
			return;
		}

		SetSecondaryTag(_theme._SecondaryTagType);

		if(_locked == false)
		{
			_button.interactable = true;
			SetTag(ThemeSelectorTags.TagType.None);
			if(_changeableBorder != null)
			{
				_changeableBorder.ToggleLockedBorder(false);
			}

			if(_lobbyCard._lobbyCardSprite != null)
			{
				_lobbyCard._lobbyCardSprite.color = Color.white;
			}

			return;
		}

		if(_theme._TagType == ThemeSelectorTags.TagType.ComingSoon)
		{
			_button.interactable = false;
			SetTag(ThemeSelectorTags.TagType.ComingSoon);

			if(_lobbyCard._nameText != null)
			{
				_lobbyCard._nameText.SetActive(true);
			}

			if(_changeableBorder != null)
			{
				_changeableBorder.ToggleLockedBorder(true);
			}

			if(_lobbyCard._lobbyCardSprite != null)
			{
				_lobbyCard._lobbyCardSprite.color = new Color (0.5f, 0.5f, 0.5f, 1);
			}

			return;
		}

		if(_settings != null)
		{
			ThemeSelectorTags.TagType tagType = ThemeSelectorTags.TagType.None;
			string text = string.Empty;
			object userData = null;

                                                       // Stays at -1 without save data, so any positive
                                                       // unlock level counts as not reached.
                                                       int currentLevel = -1;
                                                       if(DataPersister.instance._data != null)
                                                                     currentLevel = DataPersister.instance._data.xpLevel;

                                                       int unlockLevel = _settings._unlockLevel;
                                                       bool levelUnlocked = false;
                                                       bool keysUnlocked = false;

                                                       if(_settings.RequiresLevel())
                                                       {
                                                                     // An unlock level of 0 means the level gate is open
                                                                     // even when RequiresLevel is true.
                                                                     if(unlockLevel != 0)
                                                                     {
                                                                            if(currentLevel >= unlockLevel)
                                                                            {
                                                                                 levelUnlocked = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                 levelUnlocked = false;
                                                                                 tagType = ThemeSelectorTags.TagType.UnlockLevel;
                                                                                 text = "Unlock at Level " + unlockLevel;
                                                                                 userData = unlockLevel;

                                                                                 if(_changeableBorder != null)
                                                                                     _changeableBorder.ToggleLockedBorder(true);

                                                                                 if(_lobbyCard._lobbyCardSprite != null)
                                                                                     _lobbyCard._lobbyCardSprite.color = new Color (0.5f, 0.5f, 0.5f, 1);
                                                                            }
                                                                     }
                                                                     else
                                                                     {
                                                                            levelUnlocked = true;
                                                                     }

                                                       }
                                                       else
                                                       {
                                                                     levelUnlocked = true;
                                                       }

                                                       if(_settings.RequiresKeys())
                                                       {
                                                                     int nextCost = Brain.instance._keyManager.NextMachineUnlockKeyCost(_theme._id);
                                                                     int keys = Brain.instance._keyManager._keys;

                                                                     if(keys >= nextCost)
                                                                     {
                                                                            keysUnlocked = true;
                                                                     }
                                                                     else
                                                                     {
                                                                            keysUnlocked = false;
                                                                            tagType = ThemeSelectorTags.TagType.NeedsMoreKeys;
                                                                     }
                                                       }
                                                       else
                                                       {
                                                                     keysUnlocked = true;
                                                       }

                                                       // Only when both gates pass does the tile show
                                                       // UnlockNow and become clickable; the card is greyed
                                                       // only when the level gate fails.
                                                       if(keysUnlocked && levelUnlocked)
                                                       {
                                                                     tagType = ThemeSelectorTags.TagType.UnlockNow;
                                                                     text = string.Empty;
                                                                     _button.interactable = true;
                                                       }
                                                       else
                                                       {
                                                                     _button.interactable = false;
                                                       }
			SetTag(tagType, text, userData);
		}
		else
		{
                                                       // Without theme settings only the key gate applies,
                                                       // and the button stays interactable whatever the key
                                                       // count.
                                                       _button.interactable = true;

			KeyManager keyManager = Brain.instance._keyManager;
			int nextKeyCost = keyManager.NextMachineUnlockKeyCost(_theme._id);

			if(keyManager._keys >= nextKeyCost)
			{
				SetTag(ThemeSelectorTags.TagType.UnlockNow, "");
			}
			else
			{
				// Pluralises the key count: a cost of 1 gives "NEEDS 1 KEY", a cost of 3 gives
				// "NEEDS 3 KEYS".
				string tagText = string.Format("NEEDS {0} KEY{1}", nextKeyCost, nextKeyCost == 1 ? string.Empty : "S");
				SetTag(ThemeSelectorTags.TagType.NeedsMoreKeys, tagText, nextKeyCost);
			}
		}
	}

	/// <summary>
	/// Replaces the primary tag with a fresh instance from the art provider. Text set in the tag
	/// art takes priority over the caller's text, and its %LEVEL_COST% token is filled from
	/// userData, which must then be a boxed int or the cast throws.
	/// </summary>
	private void SetTag(ThemeSelectorTags.TagType tag, string text = "", object userData = null)
	{
		// Turn off the selected tag if it is none
		if(tag == ThemeSelectorTags.TagType.None)
		{
			if(_themeTagGO != null)
			{
				UnityEngine.Object.Destroy(_themeTagGO);
			}

			return;
		}

		// Sanity check
		if(ThemeTagsArtProvider.instance == null)
		{
			return;
		}

		// Find tag object in artprovider
		ThemeSelectorTags.ThemeSelectorTagArt tagArt = ThemeTagsArtProvider.instance.GetTag(tag);

		if(tagArt == null || tagArt._tagPrefab == null)
		{
			return;
		}

		// A missing provider or missing art returns before this point, which leaves any previous
		// tag in place.
		if(_themeTagGO != null)
		{
			UnityEngine.Object.Destroy(_themeTagGO);
		}

		Transform t = FCUtils.InstantiateAsChild(tagArt._tagPrefab, _animationRoot.transform, true);
		t.localPosition = _lobby._config._tagPos;
		t.SetAsLastSibling();

                             if(tag == ThemeSelectorTags.TagType.UnlockLevel)
                             {
                                     LobbyCardSettings tileSettings = GameSettings.instance.GetLobbyCardSettings(_theme._id);

                                     if(tileSettings != null && tileSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall)
                                     {
                                            // Tall-style cards move the unlock-level tag down by a
                                            // fixed local offset.
                                            t.localPosition += new Vector3(0, -268, 0);
                                     }
		}

                             _themeTagGO = t.gameObject;

		var proxies = _themeTagGO.GetComponentsInChildren<TextBoxProxy>(true);
		var inChild = proxies != null && proxies.Length > 0 ? proxies[0] : null;

		if(inChild != null)
		{
			if(tagArt._text != String.Empty)
			{
				string finalText = tagArt._text;
				if(finalText.Contains("%LEVEL_COST%"))
				{
					string levelCost = string.Empty;

					if(userData != null)
						levelCost = ((int)userData).ToString();

					// For example, tag art "LEVEL %LEVEL_COST%" with userData 10 becomes "LEVEL
					// 10"; with null userData the token is removed.
					finalText = finalText.Replace("%LEVEL_COST%", levelCost);
				}
                    
				inChild.text = finalText;
			}
			else if(text != String.Empty)
			{
				inChild.text = text;
			}
		}
	}

	/// <summary>
	/// With None and no existing tag it does not return early; it looks up art for None and only
	/// returns if the provider has none.
	/// </summary>
	private void SetSecondaryTag(ThemeSelectorTags.TagType tag)
	{
		// Turn off the selected tag if it is none
		if(tag == ThemeSelectorTags.TagType.None && _secondaryTagGO != null)
		{
			UnityEngine.Object.Destroy(_secondaryTagGO);

			return;
		}

		// Sanity check
		if(ThemeTagsArtProvider.instance == null)
		{
			return;
		}

		// Find tag object in artprovider
		ThemeSelectorTags.ThemeSelectorTagArt tagArt = ThemeTagsArtProvider.instance.GetTag(tag);

		if(tagArt == null || tagArt._tagPrefab == null)
		{
			return;
		}
		
		if(_secondaryTagGO != null)
		{
			UnityEngine.Object.Destroy(_secondaryTagGO);
		}

		Transform t = FCUtils.InstantiateAsChild(tagArt._tagPrefab, _animationRoot.transform, true);
		t.localPosition = _lobby._config._secondaryTagPos;
		_secondaryTagGO = t.gameObject;
	}

	/// <summary>
	/// Rebuilds the stars on every call. They appear when the tile is unlocked or when the art
	/// provider says stars are always shown.
	/// </summary>
	public void SetMasteryStars()
	{
		if(_isPromo || _cleared)
		{
			return;
		}

		if(_masteryStars != null)
		{
			UnityEngine.Object.Destroy(_masteryStars);
			_masteryStars = null;
		}

		if(ThemeTagsArtProvider.instance != null)
		{
			if(ThemeTagsArtProvider.instance._alwaysShowMasterStars || !_isLocked)
			{
				MasteryStarsView prefab = ThemeTagsArtProvider.instance._masterStarsPrefab;

				if(prefab != null)
				{
					Transform t = FCUtils.InstantiateAsChild(prefab.transform, _animationRoot.transform, true);
					t.localPosition = _lobby._config._masteryStarsPos;
					t.SetAsLastSibling();
					_masteryStars = t.gameObject;

					MasteryStarsView starView = _masteryStars.GetComponent<MasteryStarsView>();

					if(starView != null)
					{
						if(_theme != null)
						{
							starView.SetUpLobbyCardPrefab(_theme._id);
						}
						else
						{
							FC.Debug.LogError("theme is null", this);
						}
					}
					else
					{
						FC.Debug.LogError("Component in mastery stars is null.");
					}
				}
			}
		}
	}

	/// <summary>
	/// Both overloads pass OnSetProgressive as the callback; this one uses live tournament data.
	/// </summary>
	private void SetProgressive(Tournament tournament, bool showCounterOverride = false)
	{
		_lobbyCard.SetProgressive(
                this,
			tournament,
			showCounterOverride,
			OnSetProgressive);
	}

	/// <summary>
	/// Uses a preserved jackpot key and amount, with no tournament and no forced counter.
	/// </summary>
	private void SetProgressive(string key, double amount)
	{
		_lobbyCard.SetProgressive(
                this,
			null,
			false,
			OnSetProgressive,
			key,
			amount);
	}

	/// <summary>
	/// Stops a running jackpot and tag toggle whenever the card reports its counter.
	/// </summary>
	public void OnSetProgressive(JackpotCounter counter)
	{
		if(_jackpotCor != null)
		{
			StopCoroutine(_jackpotCor);
		}
	}

	/// <summary>
	/// Alternates between the jackpot counter and the tag: the counter shows for 5 seconds with the
	/// tag hidden, then the tag shows for 3 seconds with the counter hidden. It exits and clears
	/// its handle as soon as either object is gone.
	/// </summary>
	private IEnumerator ToggleJackpotTagCor(GameObject counter)
	{
		while(true)
		{
			if(counter == null)
				break;

			counter.SetActive(true);

			if(_themeTagGO == null)
				break;

			_themeTagGO.SetActive(false);

			yield return new WaitForSeconds(5.0f);

			if(_themeTagGO == null)
				break;

			_themeTagGO.SetActive(true);

			if(counter == null)
				break;

			counter.SetActive(false);

			yield return new WaitForSeconds(3.0f);
		}

		_jackpotCor = null;
	}

	#endregion

	#region Click and drag implementation

	/// <summary>
	/// The guards run in order: a right click, a cleared tile, a locked coming-soon tile, a
	/// speed-locked press or a visible placeholder, and missing tuning or tournament data each stop
	/// the click. The last two also show a dialog.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if(eventData != null && eventData.button == PointerEventData.InputButton.Right)
		{
			return;
		}

		if(_cleared)
		{
			return;
		}
		else if(_theme != null && _theme._TagType == ThemeSelectorTags.TagType.ComingSoon && _locked == true)
		{
			return;
		}
		else if(_speedLocked || (_placeholderCard != null && _placeholderCard.activeSelf && !_loadingAborted))
		{
			return;
		}
		else if(TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded)
		{
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData,
			                                                     "clicked a lobby tile without tuning data");
			return;
		}
		else if(TournamentDataManager._dataLoaded == false && _fromTournament == true)
		{
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData,
			                                                     "clicked a lobby tile without tournament data");
			return;
		}

		if(_waitingForDownload)
		{
			ShowStatus();
		}

		// A tile reached from a tournament ignores its own lock for this click.
		bool isLocked = _isLocked && !_fromTournament;
		if(isLocked && !_lobby._locked && _theme != null)
		{
			if(!_nonClickableTags.Contains(_theme._TagType))
			{
				if(AudioPlayer.instance._globalAudio._themeLockedSound._audioClip != null)
				{
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._themeLockedSound);
				}

				if(KeyManagerUI.instance != null)
				{
					KeyManager keyManager = Brain.instance._keyManager;
					int nextKeyCost = keyManager.NextMachineUnlockKeyCost(_theme._id);

					bool hasKeys = false;
					bool showDialog = true;
					// With settings that do not require keys, the lock comes from the level, so no
					// key dialog is shown.
					if(_settings != null)
					{
						if(_settings.RequiresKeys())
						{
							hasKeys = nextKeyCost <= keyManager._keys;
						}
						else
						{
							showDialog = false;
						}
					}
					else
					{
						hasKeys = nextKeyCost <= keyManager._keys;
					}

					if(showDialog)
					{
						KeyManagerUI.instance.ShowWindow(_theme._id, nextKeyCost, hasKeys, this);
					}
				}
			}

			if(_themeTagGO != null)
			{
				// Killing the running pulse and resetting the scale first stops repeated clicks
				// from stacking tweens. Four yoyo loops of 0.1 s shrink and grow twice and end
				// back at full scale after 0.4 s.
				DOTween.Kill(_themeTagGO.transform, false);
				_themeTagGO.transform.localScale = Vector3.one;
				_themeTagGO.transform.DOScale(0.95f, 0.1f).SetLoops(4, LoopType.Yoyo);
			}
		}

		// Any of these conditions blocks entry to the theme; the log line prints each one so the
		// cause can be read from the log.
		if(_waitingForDownload || isLocked || 
		   TournamentDataManager._dataLoaded == false || 
		   UiManager.instance.CanLeaveLobby() == false || 
		   !gameObject.activeInHierarchy ||
		   _lobby._locked || 
		   UiManager.instance._currentFullScreenWindow != null || 
		   UiManager.instance._inStateTransition || 
		   _lobby._themeIsDownloading)
		{
			FC.Debug.Log("--------- '" + gameObject.name + "' clicked, waiting: " + _waitingForDownload + " / tdmHasData:" + TournamentDataManager._dataLoaded + 
			          " / leave:" + UiManager.instance.CanLeaveLobby() + 
			          " / isLocked:" + _isLocked + 
			          " / fromTournament:" + _fromTournament + 
			          " / inTrans:" + UiManager.instance._inStateTransition  + 
			          " / seeking:" + _lobby._locked + 
			          " / _currentFullScreenWindow:" + (UiManager.instance._currentFullScreenWindow != null) + 
			          " / otherDownload:" + _lobby._themeIsDownloading );
			return;
		}

		// The tournament bypass applies to one accepted click only.
		_fromTournament = false;

		//promo card was clicked
		if(_isPromo)
		{
			PromoTileClicked();
		}
		else
		{
			if(AudioPlayer.instance._globalAudio._uiButtonClick != null)
			{
				if(AudioPlayer.instance._globalAudio._uiButtonClick._audioClip != null)
				{
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
				}
			}

			if(_inStateTransition == false)
			{
				UiManager.instance.SetInStateTransition(true);
				_inStateTransition = true;
			}
			// With this setting on, this path only plays the animator's short animation and does
			// not call DownloadThemeIfNeeded.
			if(GameSettings.instance._playLoadingAnimationBeforeThemeDownload)
			{
				ThemeSelectorObjectAnimator anim = GetComponent<ThemeSelectorObjectAnimator>();
				if(anim != null)
				{
					anim.PlayShortAnimation(_theme);
				}
			}
			else
			{
				DownloadThemeIfNeeded(_theme._id);
			}
		}
	}

	/// <summary>
	/// Returns false when no download is needed and goes straight to loading the machine; returns
	/// true once a download has started. The callback group is reused between calls, and a caller
	/// may replace the status callback.
	/// </summary>
	public bool DownloadThemeIfNeeded(string themeId, Action<int> downloadStatusCbOverride = null)
	{
		if(!_theme._DlSlot || DownloadManager.instance.IsThemeDownloaded(themeId))
		{
			PlayButtonClickedDownload();
			return false;
		}

		_waitingForDownload = true;
		if(_callbacks == null)
		{
			_callbacks = new DownloadRequestCallbackGroup();
		}
		_callbacks._successCb = DownloadSuccess;
		_callbacks._statusCb = downloadStatusCbOverride ?? DownloadStatus;
		_callbacks._errorCb = DownloadError;

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.load_theme) {
			sub5 = themeId,
			sub6 = TrackingEventSub1.download.ToString(),
			val = Time.time,
			cnt = 1
		}, true);

		DownloadManager.instance.DownloadTheme(themeId, DownloadRequestSource.ThemeSelector, _callbacks);

		// The lobby-wide flag, which blocks clicks on other tiles, is not set when _isDorbetor is
		// on.
		if(!GameSettings.instance._isDorbetor)
		{
			_lobby._themeIsDownloading = true;
		}

		// Keeps the screen awake during the download; the success and error callbacks restore the
		// system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		return true;
	}

	/// <summary>
	/// If the sale promo does not trigger, the credits button is added instead, so the click still
	/// leads somewhere.
	/// </summary>
	private void PromoTileClicked()
	{
		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);

		// Trigger an active promo of type sale
		if(!PromoManager.TriggerPromo(PromoInfo.TriggerType.Active, PromoInfo.PromoType.Sale, true))
		{
			// just in case the promo doesn't show
			UiManager.instance.AddCreditsButton(_t);
		}

		IAPScreenV2._refer = "dummy_promo";
	}

	/// <summary>
	/// On wide screens, a drop that moved less than the low-speed threshold and came more than 0.05
	/// s after the last press counts as a click. For example, a press at x 100 and a release at x
	/// 108 with a threshold of 10 gives a distance of 8, which clicks.
	/// </summary>
	public void OnDrop(PointerEventData eventData)
	{
		if(Brain._aspectRatio < 1.6f)
			return;

		float clickTime = Time.time;
		float x1 = eventData.pressPosition.x;
		float x2 = eventData.position.x;
		float dist = Math.Abs(x1 - x2);

		if(dist < _lobby._movementSettings._thresholdForLowSpeedClicks && (clickTime - _lastClickTime > 0.05f))
		{
			OnPointerClick(eventData);
		}
	}

	/// <summary>
	/// In classic mode, locked tiles lose the press animation. Non-clickable tags return before the
	/// press time and speed lock are updated, so both keep their previous values.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if(GameSettings.instance._isClassic) 
		{
			if(_isLocked) 
			{
				_button.transition = Selectable.Transition.None;
			} 
			else 
			{
				_button.transition = Selectable.Transition.Animation;
			}
		}

		if(!_isPromo && _nonClickableTags.Contains(_theme._TagType))
		{
			return;
		}

		_lastClickTime = Time.time;

		// A press made while the lobby scrolls faster than the threshold disables the button and
		// blocks the click that follows.
		if(_lobby._speed > _lobby._movementSettings._thresholdForHighSpeedClicks)
		{
			_button.interactable = false;
			_speedLocked = true;
		}
		else
		{
			_button.interactable = true;
			_speedLocked = false;
		}
	}

	#endregion

	#region Download animation system

	private IEnumerator _playButtonClickedDownloadCor = null;
	/// <summary>
	/// Guards against starting the entry sequence twice; the coroutine clears the handle itself.
	/// </summary>
	private void PlayButtonClickedDownload()
	{
		if(_playButtonClickedDownloadCor != null)
			return;

		_playButtonClickedDownloadCor = PlayButtonClickedDownloadCor();
		StartCoroutine(_playButtonClickedDownloadCor);
	}

	/// <summary>
	/// Entry sequence: lock scrolling, check that loading is allowed, optionally play the unlock
	/// animation, lock the lobby, add a window block and wait, then load the machine. If loading is
	/// not allowed, it unlocks scrolling and stops before taking any other lock.
	/// </summary>
	private IEnumerator PlayButtonClickedDownloadCor()
	{
		_lobby.LockScrolling(true);
		_waitingForDownload = false;

		// if it's not safe we unlock and move on
		if(!UiManager.instance.ShouldLoadSlotMachine())
		{
			_playButtonClickedDownloadCor = null;

			HideStatus();
			_lobby.LockScrolling(false);

			yield break;
		}

		if(!GameSettings.instance._playLoadingAnimationBeforeThemeDownload)
		{
			ThemeSelectorObjectAnimator anim = GetComponent<ThemeSelectorObjectAnimator>();
			if(anim != null)
			{
				anim.PlayShortAnimation(_theme);
				if (AudioPlayer.instance._globalAudio._unlockUnlock._audioClip != null)
				{
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockUnlock);
				}
				// Wait til end of frame to get title loaded such that animations play well.
				yield return null;
			}
			else
			{
				// Wait til end of frame to get title loaded such that animations play well.
				yield return null;
			}
		}

		// A locked lobby makes OnPointerClick reject every other tile while the machine loads.
		_lobby._locked = true;

		WindowManager.instance.AddWindowBlock("Loading SlotMachine");
		if(GameSettings.instance._isClassic && !GameSettings.instance._isLights)
		{
			yield return new WaitForSeconds(1f);			// HACK! wait for soundbank to be loaded (or fail) => until then, loading/unloading causes problems
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}

		// Cleared before the final check, so a later click can start the sequence again whichever
		// branch runs.
		_playButtonClickedDownloadCor = null;
		// The tile may have been disabled or deactivated during the wait, and then the machine is
		// not opened and the locks taken above are released.
		if(enabled && gameObject.activeInHierarchy)
		{
			HideStatus();

			UiManager.instance.HideLobbyAndLoadSlotMachine(_theme, false, 
				GameSettings.instance._canEnterTournamentFromLobby || _lobby._tryEnterTournament );

			_lobby._tryEnterTournament = false;

			if(!_notInLobby)
			{
				_lobby._lastThemeIndex = _order;
			}
		}
		else
		{
			_lobby._locked = false;
			_lobby.LockScrolling(false);
			WindowManager.instance.RemoveWindowBlock("Loading SlotMachine");
		}
	}

	/// <summary>
	/// Treats a tile as off screen when its centre lies more than half a cell beyond either screen
	/// edge. With the middle at x 540, a width of 1080 and a cell of 300, the visible range is -150
	/// to 1230. A destroyed component returns false.
	/// </summary>
	public bool IsTileOffScreen()
	{
		float bottomLeftScreenPos = Brain.GetMiddleScreenPosition().x - Brain._screenWidth/2.0f - UILobby.instance._tilesGrid.cellSize.x/2.0f;
		float topRightScreenPos = Brain.GetMiddleScreenPosition().x + Brain._screenWidth/2.0f + UILobby.instance._tilesGrid.cellSize.x/2.0f;

		if(this == null)
		{
			return false;
		}
		else if(_t.position.x > topRightScreenPos || _t.position.x < bottomLeftScreenPos)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Moves the animated content one screen width plus half a cell to the right; SlideIn then
	/// tweens its anchored position back to zero.
	/// </summary>
	public void SetUpForSlideIn()
	{
		_animationRoot.position = new Vector2(_animationRoot.position.x + Brain._screenWidth + UILobby.instance._tilesGrid.cellSize.x/2.0f, _animationRoot.position.y);
	}

	/// <summary>
	/// Only the tween flagged as the last one clears the lobby's entering-animation flag when it
	/// completes; all of them ease with a 0.7 overshoot.
	/// </summary>
	public void SlideIn(float animTime, bool lastOne = false)
	{
		if(lastOne == true)
		{
			DOTween.To(() => _animationRoot.anchoredPosition, x => _animationRoot.anchoredPosition = x, Vector2.zero, animTime)
				.SetEase(Ease.OutBack, 0.7f)
					   .OnComplete(() =>
					   {
						   UiManager.instance._enteringLobbyAnimationsPlaying = false;
					   })
				.SetId(TILE_TWEEN_TAG);
		}
		else
		{
			DOTween.To(() => _animationRoot.anchoredPosition, x => _animationRoot.anchoredPosition = x, Vector2.zero, animTime)
				.SetEase(Ease.OutBack, 0.7f).SetId(TILE_TWEEN_TAG);
		}
	}

	/// <summary>
	/// Creates the download animation once per tile from the footprint resource, hides the tag line
	/// and secondary tag, and greys the card. In _isSlotsVacation mode it expects both the card and
	/// the border to exist.
	/// </summary>
	public void ShowStatus()
	{
		if(_cleared)
			return;

		if(_downloadAnimation == null)
		{
			GameObject animationPrefab = Resources.Load(GameSettings.instance._footprint.downloadingAnimation) as GameObject;

			if(animationPrefab != null)
			{
				Transform t = FCUtils.InstantiateAsChild(animationPrefab.transform, _t, true);
				_downloadAnimation = t.GetComponent<DownloadAnimationControllerBase>();
				_downloadAnimation._parentTile = this;
			}

			if(_changeableBorder != null)
			{
				_changeableBorder.ToggleTagline(false);
			}

			if(GameSettings.instance._isSlotsVacation)
			{
				_lobbyCard.GetComponent<Image>().color = Color.grey;
				_border.GetComponentInChildren<Image>().color = Color.grey;
			}

			FCUtils.SafeSetStatus(_secondaryTagGO, false);
		}
	}

	/// <summary>
	/// Undoes ShowStatus only when an animation exists; the card colours are restored only while
	/// art is still loaded.
	/// </summary>
	public void HideStatus()
	{
		if(_downloadAnimation != null)
		{
			_downloadAnimation.OnHide();
			UnityEngine.Object.Destroy(_downloadAnimation.gameObject);

			if(_changeableBorder != null)
			{
				_changeableBorder.ToggleTagline(true);
			}

			if(GameSettings.instance._isSlotsVacation && !_cleared)
			{
				if(_lobbyCard != null)
				{
					Image img = _lobbyCard.GetComponent<Image>();
					if(img != null)
					{
						img.color = Color.white;
					}
				}

				if(_border != null)
				{
					Image img = _border.GetComponentInChildren<Image>();
					if(img != null)
					{
						img.color = Color.white;
					}
				}
			}

			FCUtils.SafeSetStatus(_secondaryTagGO, true);
		}
	}

	/// <summary>
	/// Shows the status, plays the unlock animation and then replays the click, which can go on to
	/// download or enter the theme.
	/// </summary>
	public void OnUnlock()
	{
		ShowStatus();
		if(_downloadAnimation != null)
		{
			_downloadAnimation.AnimateOnUnlock();
			OnPointerClick(null);
		}
	}

	/// <summary>
	/// Always returns true. A destroyed tile is skipped. An off-screen tile asks the lobby to
	/// select the theme instead of loading it from here; otherwise the entry sequence starts.
	/// </summary>
	private bool DownloadSuccess(DownloadRequest req)
	{
		if (this == null || gameObject == null)
			return true;

		_waitingForDownload = false;
		_lobby._themeIsDownloading = false;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		// We don't touch this for Dorbetor since it ends up meaning the tile stays stuck
		// if someone clicks on a tile and then navigates to Settings
		if(!GameSettings.instance._isDorbetor)
		{
			if(IsTileOffScreen())
			{
				_lobby.SelectTheme(_theme._id, true, 0.5f);
				return true;
			}

			PlayButtonClickedDownload();
		}
		else
		{
			HideStatus();
		}
		return true;
	}

	protected virtual void DownloadStatus(int status)
	{
		if (this == null || gameObject == null)
			return;

		// A status below 100 means the download is still running. The UI transition flag taken on
		// click is released so the UI is not held while waiting.
		if(status < 100 && _inStateTransition)
		{
			// Stemming a memory leak in edge cases, if I've interrupted a theme from loading
			_inStateTransition = false;
			UiManager.instance.SetInStateTransition(false);
		}
		ShowStatus();
		if(_downloadAnimation != null)
		{
			_downloadAnimation.progress = status;
		}
	}

	/// <summary>
	/// Resets the same download state as DownloadSuccess, but keeps the status animation visible to
	/// show the error.
	/// </summary>
	protected virtual void DownloadError(DownloadRequest req)
	{
		if (this == null || gameObject == null)
			return;

		_waitingForDownload = false;
		ShowStatus();
		// Stemming a memory leak in edge cases, if I've interrupted a theme from loading
		if(_inStateTransition)
		{
			_inStateTransition = false;
			UiManager.instance.SetInStateTransition(false);
		}
		
		if(_downloadAnimation != null)
		{
			_downloadAnimation.ShowError("Download Error");
		}
		_lobby._themeIsDownloading = false;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	#endregion
}
