/*
 * Builds and drives a horizontally scrolling lobby of theme tiles: Awake adapts the grid to the
 * phone or tablet layout from the lobby config and picks a memory tier from system RAM. Show runs
 * first-time setup (tiles, tag overrides, an optional game-specific object) and then Build, which
 * centres a pending or last-played theme, adds a promo tile and starts card animation rotation
 * either at once or through SecondaryBuild. Update switches scroll deceleration, starts
 * InstantiateTileQueue while the secondary loading trigger is active, and advances the shared
 * rotation index. UpdateLobbyData compares the theme order with GameSettings and either refreshes
 * tags or rebuilds through RebuildLobby. Hide clears tile art, runs the cleanup left by
 * TileClicked and deactivates the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UILobby : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake after the layout has been adapted, so code reaching the lobby through it
	/// sees the final grid settings.
	/// </summary>
	public static UILobby instance;

	public Image _backgroundImage;
	public ScrollRect _scrollRect;
	public GameObject _loadingPanel;
	public GridLayoutGroup _tilesGrid;

	/// <summary>
	/// When set, tile i is parented to _customTilesPositions[i] instead of the grid; tiles beyond
	/// the array length fall back to the grid and an error is logged.
	/// </summary>
	public bool _useCustomTilesPositions;
	public Transform[] _customTilesPositions;

	public UITileNew _tilePrefab;
	/// <summary>
	/// Activated by Build and deactivated by RebuildLobby; Build and InfiniteLobbyIntroAnimation
	/// also move it horizontally.
	/// </summary>
	public TileLoadingTrigger _loadingTrigger;
	/// <summary>
	/// While this trigger is active in the hierarchy, Update keeps restarting InstantiateTileQueue;
	/// SecondaryBuild activates it, and RebuildLobby and Hide deactivate it.
	/// </summary>
	public TileLoadingTrigger _secondaryLoadingTrigger;

	public GameObject _tagsProviderPrefab;
	public UILobbyContainer _container;

	[HideInInspector]
	public RectTransform _scrollRectTransform;
	/// <summary>
	/// Only written in Awake when a y-position override applies; CheckReadyForSecondaryBuild waits
	/// until the scroll rect's y equals it.
	/// </summary>
	[HideInInspector]
	public Vector2 _scrollRectShownPos;
	[HideInInspector]
	public bool _loaded;
	[HideInInspector]
	public bool _locked;
	[HideInInspector]
	public bool _themeIsDownloading;

	/// <summary>
	/// Index into _tiles used as the centre for InstantiateTileQueue, GetVisibleTilesForSlideIn and
	/// SetUpAnimationRotation; it is not written anywhere in this class.
	/// </summary>
	public int _currentCenteredTheme;

	private SlotMachineLobbyConfig[] _themes;

	[HideInInspector]
	public UITileNew _promoTile;

	public bool _hasThemeToPlay;

	public float _speed;
	/// <summary>
	/// Reset to 0 by RebuildLobby; compared with _themes.Length in InstantiateTileQueue and with
	/// _initialTilesInLoadingTrigger in CheckForInitialTilesLoaded.
	/// </summary>
	public int _tilesLoaded;

	[HideInInspector]
	public int _initialTilesInLoadingTrigger;
	[HideInInspector]
	public float _extraTimeToLoadTilesStart;

	public bool _instantShow = true;
	[HideInInspector]
	public int _lastThemeIndex;

	[HideInInspector]
	public Dictionary<string, ThemeTagData> _themeTagOverrides;

	[HideInInspector]
	public bool _instantiatingTiles;

	public Coroutine _tileSlideCor;

	/// <summary>
	/// Theme tiles in _themes order, plus the promo tile inserted at its sibling index; null until
	/// SetUpInitialThemeData first runs.
	/// </summary>
	public List<UITileNew> _tiles {
		get;
		private set;
	}

	public LobbyConfig _config {
		get;
		private set;
	}

	/// <summary>
	/// True from Awake until the first Show or Hide; it picks the first-build paths in Show and
	/// Build.
	/// </summary>
	private bool _firstBuild;
	/// <summary>
	/// Written by GetVisibleTilesForSlideIn and read by SlideInVisibleTiles, so the first must run
	/// before the second.
	/// </summary>
	private int _slideStartIndex;
	private int _totalTilesToSlide;
	private string _nextThemeToPlay;
	/// <summary>
	/// Set by Build when it starts CheckReadyForSecondaryBuild; SecondaryBuild, RebuildLobby and
	/// Hide clear it.
	/// </summary>
	private bool _addedPromoClosedCallback;
	private Coroutine _waitForSecondaryBuildCor;
	private Coroutine _instantiatingTilesCor;
	private RectTransform _tilesGridRectT;
	
	public event Action OnSiblingOrderChanged;

	public int _currentAnimationRotationIndex;
    /// <summary>
    /// Hide sets this to -1, which stops Update from rotating until SetUpAnimationRotation stores a
    /// new start time.
    /// </summary>
    private float _timeCurrentAnimationRotationStarted;
    private float _totalAnimTime;

    public event Action<int> OnAnimationIndexChanged;
    /// <summary>
    /// Replaced by an empty list in SetUpAnimationRotation; while it is empty, Update advances the
    /// rotation index every frame instead of waiting _totalAnimTime.
    /// </summary>
    public List<UITileNew> _currentlyAnimatingTiles;
	public BoxCollider2D _animateLobbyCardTrigger;
	[HideInInspector]
	public int _cardsPerAnimationRotation;


	/// <summary>
	/// Tile to enter when SetLockStatus(false) is next called; JumpToTheme sets it when
	/// startPlaying is true.
	/// </summary>
	private UITileNew _enterOnUnlock;

	[HeaderAttribute("_Config")]
	public LobbyMovementSettings _movementSettings;

	/// <summary>
	/// Thresholds in megabytes as returned by SystemInfo.systemMemorySize: 800 or more is Maximum,
	/// 400 to 799 Medium, below 400 Minimum.
	/// </summary>
	private const int MIN_SPEC_MEM_MAX = 400;
	private const int MED_SPEC_MEM_MAX = 800;
	/// <summary>
	/// On Medium, the secondary trigger spans this many tile widths, plus the promo cell.
	/// </summary>
	private const int MED_SPEC_TILE_LIMIT = 15;
	private GameObject _gameSpecificObject;
	/// <summary>
	/// Undo action stored by TileClicked; Hide runs it once and clears it.
	/// </summary>
	private Action _hideCleanup;

	[HideInInspector]
	public bool _tryEnterTournament;

	public MemoryTier _deviceMemoryTier;

	/// <summary>
	/// Runs before any tiles exist, so it only shapes the grid, scroll rect and animation trigger;
	/// tiles are made later by SetUpInitialThemeData.
	/// </summary>
	private void Awake() {
		_config = GameSettings.instance._lobby;

		// A tags provider in the lobby config takes precedence over the prefab field.
		GameObject tagsProvider = _config._tagsProvider != null ? _config._tagsProvider : _tagsProviderPrefab;
		if( tagsProvider != null ) FCUtils.InstantiateAsChild( tagsProvider.transform, transform );
		else FC.Debug.LogError( "Tag is null" );

		_scrollRectTransform = _scrollRect.gameObject.GetComponent<RectTransform>();
		
		// apply width override
		if( _config._useCustomCellSize ) _tilesGrid.cellSize = _config._customCellSize;
		// A ratio of 1.6 or more takes the phone settings, anything lower the tablet settings; the
		// same split picks spacing further down.
		if( Brain._aspectRatio >= 1.6f ) {
			// _16:9 (or tall)
			if( _config._useYPos ) {
				_scrollRectTransform.localPosition = new Vector2( _scrollRectTransform.localPosition.x, _config._yPos );
				_scrollRectShownPos = _scrollRectTransform.localPosition;
			}
			if( _config._useHeight ) {
				_scrollRectTransform.sizeDelta = new Vector2( _scrollRectTransform.sizeDelta.x, _config._height );
			}
			if( _config._useCustomScale ) {
				// The scale multiplies whatever cell size is current, including a custom cell size
				// set above; e.g. 300x400 with scale (0.9, 0.9) becomes 270x360.
				_tilesGrid.cellSize = new Vector2( _tilesGrid.cellSize.x * _config._customScale.x, _tilesGrid.cellSize.y * _config._customScale.y );
			}
			
			_movementSettings = _config._lobbyMovementSettingsPhone;

			// With rotations disabled, the trigger keeps its prefab offset and size and
			// _cardsPerAnimationRotation stays unset, because the trigger is switched off below.
			if( !_config._disableCardsAnimationRotations ) {
			    _animateLobbyCardTrigger.offset = _config._animationTriggerPhonePosition;
			    _animateLobbyCardTrigger.size = new Vector2( _config._animationTriggerPhoneWidth, _animateLobbyCardTrigger.size.y );
			    _cardsPerAnimationRotation = _config._cardsPerAnimationRotation;
			}
		} else {
			// Ipad (4:3, 16:10, other close)
			if( _config._useTabletYPos ) {
				_scrollRectTransform.localPosition = new Vector2( _scrollRectTransform.localPosition.x, _config._tabletYPos );
				_scrollRectShownPos = _scrollRectTransform.localPosition;
			}
			if( _config._useTabletHeight ) {
				_scrollRectTransform.sizeDelta = new Vector2( _scrollRectTransform.sizeDelta.x, _config._tabletHeight );
			}
			if( _config._useCustomScaleTablet ) {
				_tilesGrid.cellSize = new Vector2( _tilesGrid.cellSize.x * _config._customScaleTablet.x, _tilesGrid.cellSize.y * _config._customScaleTablet.y );
			}

			_movementSettings = _config._lobbyMovementSettingsTablet;

			if( !_config._disableCardsAnimationRotations ) {
			    _animateLobbyCardTrigger.offset = _config._animationTriggerTabletPosition;
			    _animateLobbyCardTrigger.size = new Vector2( _config._animationTriggerTabletWidth, _animateLobbyCardTrigger.size.y );
			    _cardsPerAnimationRotation = _config._cardsPerAnimationTabletRotation;
			}
		}

		if( _config._disableCardsAnimationRotations ) {
		    _animateLobbyCardTrigger.gameObject.SetActive( false );
		}

		if( _config._useCustomPadding ) _tilesGrid.padding = _config._customPadding;

		instance = this;
		// The grid is constrained to this many items per column.
		_tilesGrid.constraintCount = _config._itemsPerColumn;

		if( Brain._aspectRatio >= 1.6f ) {
			// _16:9 (or tall)
			_tilesGrid.spacing = _config._spacing;
		} else {
			// Ipad (4:3, 16:10, other close)
			if( _config._useCustomSpacingTablet ) {
				_tilesGrid.spacing = _config._spacingTablet;
			} else {
				_tilesGrid.spacing = _config._spacing;
			}
		}

		// For example 1024 MB gives Maximum, 600 MB Medium and 300 MB Minimum.
		if( SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX ) {
		    _deviceMemoryTier = MemoryTier.Maximum;
		} else if( SystemInfo.systemMemorySize >= MIN_SPEC_MEM_MAX ) {
		    _deviceMemoryTier = MemoryTier.Medium;
		} else {
		    _deviceMemoryTier = MemoryTier.Minimum;
		}

		_tilesGridRectT = _tilesGrid.gameObject.GetComponent<RectTransform>();
		_firstBuild = true;
	}

	private void Start() {
		// Tags are refreshed through OnDataLoaded once tuning data is available.
		TuningDataManager.instance.AddOnGotTuningDataCallback( OnDataLoaded );
	}

	/// <summary>
	/// Instantiates one tile per lobby theme in order, then sizes the loading triggers for the
	/// memory tier; it assumes _tiles holds no tiles, so callers destroy old ones first.
	/// </summary>
	public void SetUpInitialThemeData() {
		var settings = GameSettings.instance;

		_tiles = new List<UITileNew>();
		_themes = settings.LobbyThemes;
		int themeCount = _themes.Length;
		for( int i = 0; i < themeCount; i++ ) {
			UITileNew tile = Instantiate( _tilePrefab );
			var tileParent = _tilesGrid.transform;
			if( _useCustomTilesPositions ) {
				if( i < _customTilesPositions.Length ) {
					tileParent = _customTilesPositions[i];
				} else {
					FC.Debug.LogError( "Not enough tiles positions. Setup it in lobby prefab." );
				}
			}
			// Passing false keeps the prefab's local values so the parent layout places the tile.
			tile._t.SetParent( tileParent, false );
			_tiles.Add( tile );

			
			var theme = _themes[i];
			// Theme settings are looked up by position, card settings by theme id.
			var themeSettings = settings.GetThemeSettings( i );
			var cardSettings = settings.GetLobbyCardSettings( theme._id );
			tile.SetTileInitial( theme, themeSettings, cardSettings, i );

			// A Tall card gets an empty RectTransform sibling so the grid reserves an extra cell;
			// these placeholders are not in _tiles and DestroyCurrentTiles finds them by name.
			if( cardSettings != null && cardSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall ) {
				// add a placeholder gameobject so the tiles after this one aren't overlapping
				GameObject extraTileSpread = new GameObject( "card-placeholder", typeof( RectTransform ) );
				extraTileSpread.transform.SetParent( _tilesGrid.transform, false);
			}
		}

		// Counts the promo cell Build adds in games that are neither classic nor slots vacation.
		int extraTile = ( settings._isClassic || settings._isSlotsVacation ) ? 0 : 1;

		if (_deviceMemoryTier == MemoryTier.Maximum)
		{
			// Spans the whole row twice; e.g. cell 300 and spacing 20 with 10 themes and a promo
			// gives 320 * 11 * 2 = 7040.
			_secondaryLoadingTrigger.SetWidth( ( _tilesGrid.cellSize.x + _tilesGrid.spacing.x ) * ( themeCount + extraTile ) * 2 );
			_secondaryLoadingTrigger._onlyLoadTiles = true;
			_loadingTrigger._onlyLoadTiles = true;
			FC.Debug.Log( "UILobby: High spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading all tiles" );
		}
		else if (_deviceMemoryTier == MemoryTier.Medium)
		{
			// E.g. cell 300 and spacing 20 give 320 * (15 + 1) = 5120, so only tiles within that
			// span get loaded.
			_secondaryLoadingTrigger.SetWidth( ( _tilesGrid.cellSize.x + _tilesGrid.spacing.x ) * ( MED_SPEC_TILE_LIMIT + extraTile ) );
			_secondaryLoadingTrigger._onlyLoadTiles = false;
			_loadingTrigger._onlyLoadTiles = true;
			FC.Debug.Log( "UILobby: Medium spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading " + MED_SPEC_TILE_LIMIT + " tiles" );
		}
		else
		{
			// Both triggers keep their prefab width and flags on this tier.
			FC.Debug.Log( "UILobby: Low spec device in use, memory = " + SystemInfo.systemMemorySize + ", loading only visible tiles" );
		}


		// In the infinite lobby, content must move freely past its bounds, so movement is
		// unrestricted and the size fitter stops resizing the grid; ForceUpdateCanvases applies
		// the layout at once.
		if( settings._useInfiniteLobby ) {
			_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
			_tilesGrid.GetComponent<ContentSizeFitter>().enabled = false;
			Canvas.ForceUpdateCanvases();
		}
	}

	/// <summary>
	/// The first override for a theme wins and later duplicates are ignored; with no overrides the
	/// previous dictionary is kept as is.
	/// </summary>
	public void SetUpThemeTagOverrides() {
		if( GameSettings.instance._tagOverrides.Length != 0 ) {
			var tagOverrides = GameSettings.instance._tagOverrides;
			_themeTagOverrides = new Dictionary<string, ThemeTagData>();
			for( int i = 0; i < tagOverrides.Length; i++ ) {
				if( !_themeTagOverrides.ContainsKey( tagOverrides[i]._theme ) ) {
					_themeTagOverrides.Add( tagOverrides[i]._theme, new ThemeTagData( (int)tagOverrides[i]._primaryTag, (int)tagOverrides[i]._secondaryTag ) );
				}
			}
		}
	}

	public void ForceChangeMemoryTier(MemoryTier newTier)
	{
	    StartCoroutine(ForceChangeMemoryTierCor(newTier));
	}

	/// <summary>
	/// The new tier is stored in the persisted log before rebuilding; Maximum and Medium then get
	/// SecondaryBuild right after the rebuild rather than waiting for the lobby to be shown.
	/// </summary>
	IEnumerator ForceChangeMemoryTierCor(MemoryTier newTier)
	{
	    _deviceMemoryTier = newTier;
	    DataPersister.instance._log.mt = newTier;
	    yield return StartCoroutine(RebuildLobby());
	    if (newTier == MemoryTier.Maximum || newTier == MemoryTier.Medium)
	    {
	        SecondaryBuild(null);
	    }
	}

	public void OnDataLoaded( TuningData data ) {
		// Conversion data is processed with null before the tags are refreshed; ResetTags does
		// nothing while the lobby is inactive.
		UaTrackerWrapper._instance.ProcessConversionData( null );
		ResetTags();
	}
	
	/// <summary>
	/// Clearing the pending theme after use means each request is applied once.
	/// </summary>
	public void ApplyNextThemeToPlay() {
		SelectTheme( _nextThemeToPlay, _hasThemeToPlay );
		_nextThemeToPlay = string.Empty;
		_hasThemeToPlay = false;
	}

	/// <summary>
	/// The first yield lets the first build's layout settle; the theme is only applied while the
	/// scroll rect is enabled, which TileClicked turns off.
	/// </summary>
	private IEnumerator JumpToThemeAfterBuildCor() {
	    yield return null;
	    //wait until we actually have our tiles
	    while( _tiles.Count == 0 ) {
	        yield return null;
	    }
	    
	    if( _nextThemeToPlay.IsNotEmpty() && _scrollRect.enabled ) ApplyNextThemeToPlay();
	}

	/// <summary>
	/// Positions the row, prepares infinite scrolling, adds the promo tile and starts or defers
	/// card animation rotation; indexToSetAsLast holds the centred tile's index, or -1 when none
	/// was chosen.
	/// </summary>
	public void Build() {
		int indexToSetAsLast = -1;

		// A pending theme takes priority over last-played positioning; on the first build it waits
		// for JumpToThemeAfterBuildCor instead of jumping at once.
		if( _nextThemeToPlay.IsNotEmpty() ) {
			if( _firstBuild == false ) ApplyNextThemeToPlay();
			else StartCoroutine( JumpToThemeAfterBuildCor() );
		} else if( QuestManager.instance.ShowQuestsInLobby() == false ) {
			if( _firstBuild ) {
				Canvas.ForceUpdateCanvases();
				// fromBuild is true, so in the infinite lobby SelectTheme centres the tile before
				// this one; the result may be -1 when the theme is hidden or not found.
				indexToSetAsLast = SelectTheme( HelperMethods.GetLastMachineOrHighestPlayable(), false, 0f, false, true );
				_lastThemeIndex = indexToSetAsLast;
			} else if( _lastThemeIndex >= 0 ) {
				// set last theme as the centered theme
				if( GameSettings.instance._useInfiniteLobby ) {
					// The tile before the last theme is centred, wrapping at 0; e.g. with 12 tiles
					// and last index 0, tile 11 is centred. InfiniteLobbyIntroAnimation later
					// slides one cell to reach the last theme.
					int previousTheme = _lastThemeIndex - 1;
					if( previousTheme < 0 ) previousTheme = _tiles.Count - 1;
					JumpToTheme( previousTheme, false, 0f );
					// reposition loading trigger to the right
					_loadingTrigger.transform.localPosition = new Vector3( _loadingTrigger.transform.localPosition.x + _tilesGrid.cellSize.x, 0, 0 );
				} else {
					JumpToTheme( _lastThemeIndex, false, 0f );
				}
				indexToSetAsLast = _lastThemeIndex;
			}
		} else {
			// With quests shown in the lobby, the grid is simply snapped back to x = 0.
			_tilesGridRectT.anchoredPosition = new Vector2( 0, _tilesGridRectT.anchoredPosition.y );
		}

		if( GameSettings.instance._useInfiniteLobby ) {
			// The grid layout is turned off so tiles keep their own positions, which
			// MoveFirstOrLastSiblingToOtherEnd then shifts one at a time.
			_tilesGrid.enabled = false;
			_loadingTrigger._triggerInfiniteScroll = true;

			// download the left and the right lobby cards
			if( indexToSetAsLast >= 0 && _firstBuild ) {
				if( _tiles[indexToSetAsLast]._theme._DlLobby ) DownloadManager.instance.DownloadLobbyCard( _tiles[indexToSetAsLast]._theme._id );
				// Neighbours wrap around; with 8 tiles and index 7, forward is 0 and backward 6,
				// and index 0 gives backward 7.
				int forward = ( indexToSetAsLast + 1 ) % _tiles.Count;
				int backward = ( indexToSetAsLast - 1 >= 0 ) ? indexToSetAsLast - 1 : _tiles.Count - 1;
				if( _tiles[forward]._theme._DlLobby ) DownloadManager.instance.DownloadLobbyCard( _tiles[forward]._theme._id );
				if( _tiles[backward]._theme._DlLobby ) DownloadManager.instance.DownloadLobbyCard( _tiles[backward]._theme._id );
			}
		}

		_loadingTrigger.gameObject.SetActive( true );

		if( !GameSettings.instance._isClassic && !GameSettings.instance._isSlotsVacation &&
		    GameSettings.instance._lobby._hasPromo ) {
			// CreatePromoTile returns at once if a promo tile already exists, so repeated builds
			// add it once.
			CreatePromoTile( 0, "promos2" );
		}

		_loaded = true;
		_locked = false;

		// On Medium, and on the first Maximum build, the animation rotation is left for
		// SecondaryBuild to set up, started once the lobby is shown and the app loaded; the flag
		// records that it is pending. Later Maximum builds and Minimum set it up here.
		if( _deviceMemoryTier == MemoryTier.Medium || ( _deviceMemoryTier == MemoryTier.Maximum && !_addedPromoClosedCallback ) ) {
		    _addedPromoClosedCallback = true;
		    _waitForSecondaryBuildCor = StartCoroutine( CheckReadyForSecondaryBuild() );
		} else if (!_config._disableCardsAnimationRotations)
		{
		    SetUpAnimationRotation();
		}
	}

	/// <summary>
	/// Polls each frame until the scroll rect is at its shown y and Brain.FullyLoaded is set.
	/// </summary>
	private IEnumerator CheckReadyForSecondaryBuild() {
		while( _scrollRectTransform.localPosition.y != _scrollRectShownPos.y || !Brain.FullyLoaded )
		{
			yield return null;
		}

		SecondaryBuild(null);
		_waitForSecondaryBuildCor = null;
	}

	/// <summary>
	/// Reached from CheckReadyForSecondaryBuild or ForceChangeMemoryTierCor; activating the
	/// secondary trigger is what lets Update start InstantiateTileQueue.
	/// </summary>
	private void SecondaryBuild(PromoV2 promo) {
		if( _addedPromoClosedCallback ) _addedPromoClosedCallback = false;

		_secondaryLoadingTrigger.gameObject.SetActive( true );

		if( !_config._disableCardsAnimationRotations ) {
		    SetUpAnimationRotation();
		}
	}

	public void UpdateLobbyData() {
		// Before the first SetUpInitialThemeData there is nothing to compare or rebuild.
		if( _tiles == null || _themes == null ) return;

		// check if the lobby picked up the new order
		var areTheyTheSame = true;
		var lobbyThemes = GameSettings.instance.LobbyThemes;

		// The new list is compared entry by entry in order; any difference or a length change
		// leads to a rebuild.
		if( lobbyThemes.Length == _themes.Length ) {
			for( int i = 0, length = lobbyThemes.Length; i < length; ++i ) {
				if( lobbyThemes[i] != _themes[i] ) {
					areTheyTheSame = false;
					break;
				}
			}
		} else {
			areTheyTheSame = false;
		}

		// Same order: tiles are kept and only tag overrides and tags are refreshed.
		if( areTheyTheSame ) {
			//the data is the same, reset the tags
			
			//save new tag overrides
			SetUpThemeTagOverrides();

			if( gameObject.activeSelf ) {
				FC.Debug.Log( "UILobby.UpdateLobbyData: Resetting tags for new lobby data" );
				ResetTags( true );

				// Quest mode decides visibility through CheckQuestStatus, so tiles are re-shown
				// only outside it.
				if( QuestManager.instance.ShowQuestsInLobby() == false ) {
					for( int i = 0, length = _tiles.Count; i < length; ++i ) {
						_tiles[i].gameObject.SetActive( true );
					}
				}
			}
		} else {
			FC.Debug.Log( lobbyThemes.Length == _themes.Length
				? "UILobby.UpdateLobbyData: New data has new lobby order, rebuilding lobby"
				: "UILobby.UpdateLobbyData: New data is totally different, rebuilding lobby" );
			// An active lobby rebuilds through the coroutine; an inactive one only recreates its
			// tiles, and Build runs on the next Show.
			if( gameObject.activeSelf ) {
			    StartCoroutine(RebuildLobby());
			} else {
			    DestroyCurrentTiles();
			    SetUpInitialThemeData();
			    SetUpThemeTagOverrides();
			}
		}
	}

	/// <summary>
	/// Coroutines that touch the old tiles are stopped first, since the tiles are destroyed next.
	/// </summary>
	IEnumerator RebuildLobby() {
		FC.Debug.Log("UILobby.RebuildLobby");
		//clean up active secondary build stuff
		if( _tileSlideCor != null ) {
			StopCoroutine(_tileSlideCor);
			_tileSlideCor = null;
		}

		if( _addedPromoClosedCallback ) _addedPromoClosedCallback = false;

		if( _waitForSecondaryBuildCor != null ) {
			StopCoroutine(_waitForSecondaryBuildCor);
			_waitForSecondaryBuildCor = null;
		}

		if( _instantiatingTiles ) {
			if( _instantiatingTilesCor != null ) StopCoroutine( _instantiatingTilesCor );
			_instantiatingTiles = false;
			_instantiatingTilesCor = null;
		}

		// Both triggers are switched off so nothing loads art for tiles being destroyed;
		// SecondaryBuild turns the secondary one on again.
		_loadingTrigger._active = true;
		_loadingTrigger.gameObject.SetActive( false );
		_secondaryLoadingTrigger.gameObject.SetActive( false );

		DestroyCurrentTiles();
		_tilesLoaded = 0;
		SetUpThemeTagOverrides();

		// Destroy takes effect at the end of the frame, so two frames pass before waiting for
		// asset bundles to finish unloading.
		yield return null;
		yield return null;
		yield return StartCoroutine( DownloadManager.WaitForAssetBundleUnloaded() );

		if( GameSettings.instance._useInfiniteLobby ) {
			// The grid layout is re-enabled so the new tiles are laid out in order before Build
			// turns it off again.
			_tilesGrid.enabled = true;
			_loadingTrigger._triggerInfiniteScroll = false;
		}

		SetUpInitialThemeData();
		Canvas.ForceUpdateCanvases();
		OnSiblingOrderChanged();
		// Any pending theme is dropped, so Build falls back to last-theme positioning.
		_nextThemeToPlay = string.Empty;
		_hasThemeToPlay = false;
		Build();
	}

	/// <summary>
	/// In quest mode, only tiles with a quest for the current level stay visible; at max level,
	/// quests are cleared and only unlocked tiles stay visible.
	/// </summary>
	public void CheckQuestStatus() {
		if( QuestManager.instance.ShowQuestsInLobby() && _tiles != null && _tiles.Count > 0 ) {
			int count = 0;
			string lastTheme = string.Empty;
			
			for( int i = 0, length = _tiles.Count; i < length; ++i ) {
				if( _tiles[i]._isPromo ) continue;
				var quest = QuestManager.instance.GetQuestForThemeAtCurrentLevel( _tiles[i]._theme._id );
				_tiles[i]._quest = quest;
				// When _tryEnterTournament is set, every non-promo tile is shown whether or not it
				// has a quest.
				if( quest != null || _tryEnterTournament ) {
					_tiles[i].gameObject.SetActive( true );
					count++;
					lastTheme = _tiles[i]._theme._id;
				} else {
					_tiles[i].gameObject.SetActive( false );
				}
			}
			
			//Theme unlocked, go directly to theme. if more than one is unlocked, stay in lobby
			if( count == 1 ) SetNextThemeToPlay( lastTheme );
		} else if( QuestManager.instance.IsMaxLevel() && _tiles != null && _tiles.Count > 0 ) {
			for( int i = 0, length = _tiles.Count; i < length; ++i ) {
				if (_tiles[i]._quest != null)
				{
					_tiles[i]._quest = null;
				    _tiles[i].ResetQuestLine();
				}
				    
				_tiles[i].ResetLockedStatus();
				if( !_tiles[i]._isLocked ) _tiles[i].gameObject.SetActive( true );
				else _tiles[i].gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Only one promo tile exists at a time. It is inserted at the same index in the sibling order
	/// and in _tiles, so both stay aligned; index 0 shifts every theme tile one place up.
	/// </summary>
	public void CreatePromoTile(int index, string name = "promos") {
		if( _promoTile != null ) return;
		
		_promoTile = Instantiate( _tilePrefab );
		_promoTile.transform.SetParent( _tilesGrid.transform, false);
		_promoTile.transform.SetSiblingIndex( index );
		_promoTile.SetPromoTileArt( name, index );

		//turn off tagline 
		LobbyTileBorder lobbyTileBorder = _promoTile.GetComponent<LobbyTileBorder>();
		if (lobbyTileBorder != null)
		{
		    lobbyTileBorder.ToggleTagline(false);
		}

		_tiles.Insert( index, _promoTile );
		Canvas.ForceUpdateCanvases();
		if( OnSiblingOrderChanged != null) OnSiblingOrderChanged();
	}

	/// <summary>
	/// The "promos2" art is created first and then replaced with the given object.
	/// </summary>
	public void CreatePromoTile(int index, GameObject promo) {
		CreatePromoTile(index, name: "promos2");
		_promoTile.ReplacePromoTileArt(promo);
	}

	/// <summary>
	/// Destroys every tile in _tiles, promo included if present, then empties the list.
	/// </summary>
	private void DestroyCurrentTiles() {
		for( int i = 0; i < _tiles.Count; ++i ) {
			Destroy( _tiles[i].gameObject );
		}
		// Tall cards' placeholders are not in _tiles but go with them.
		foreach( Transform child in _tilesGrid.transform ) {
			if( child.name == "card-placeholder" ) Destroy( child.gameObject );
		}

		_tiles.Clear();
	}

	/// <summary>
	/// Loads tile art outward from the centred tile, one step forward and one back per pass, until
	/// both ends are passed. E.g. centre 2 of 5 tiles visits 2,2, 3,1, 4,0, then next 5 and prev -1
	/// end the loop.
	/// </summary>
	private IEnumerator InstantiateTileQueue() {
		_instantiatingTiles = true;
		int i = 0;
		bool atEnd = false;
		bool atStart = false;

		while( !atEnd || !atStart ) {
			
			int next = _currentCenteredTheme + i;
			if( next < 0 ) {
				FC.Debug.LogError( "UiLobby.InstantiateTileQueue: next = " + next + ", _currentCenteredTheme = " + _currentCenteredTheme + ", i = " + i );
			}
			if( next < _tiles.Count ) {
				// A forward tile waits 1 s only when it is queued and SetThemeTileArt returns
				// true; a queued backward tile always waits 1 s.
				if( _tiles[ next ]._addToQueue && _tiles[ next ].SetThemeTileArt() ) yield return new WaitForSeconds( 1f );
			} else {
				atEnd = true;
			}

			int prev = _currentCenteredTheme - i;
			if( prev > _tiles.Count ) {
				FC.Debug.LogError( "UiLobby.InstantiateTileQueue: prev = " + prev + ", _currentCenteredTheme = " + _currentCenteredTheme + ", i = " + i );
			}
			if( prev >= 0 ) {
				if( _tiles[ prev ]._addToQueue ) {
					_tiles[ prev ].SetThemeTileArt();
					yield return new WaitForSeconds( 1f );
				}
			} else {
				atStart = true;
			}
			
			++i;
		}

		// Once every theme is loaded on a device with 800 MB or more, the secondary trigger is
		// switched off so Update stops restarting the queue.
		if( _tilesLoaded == _themes.Length && SystemInfo.systemMemorySize >= MED_SPEC_MEM_MAX ) {
			_secondaryLoadingTrigger.gameObject.SetActive( false );
		}

		_instantiatingTiles = false;
	}

	/// <summary>
	/// Below the speed threshold the slow deceleration rate is used, so a slowing scroll stops
	/// sooner.
	/// </summary>
	private void Update() {
		_speed = Math.Abs( _scrollRect.velocity.magnitude );

		if( _speed < _movementSettings._thresholdSpeedForDecelerationRateChange ) {
			_scrollRect.decelerationRate = _movementSettings._decelerationRateWhenMovingSlow;
		} else {
			_scrollRect.decelerationRate = _movementSettings._normalDecelerationRate;
		}

		// The queue is restarted each time a pass finishes, for as long as the secondary trigger
		// stays active.
		if( !_instantiatingTiles && _secondaryLoadingTrigger.gameObject.activeInHierarchy ) {
			_instantiatingTilesCor = StartCoroutine( InstantiateTileQueue() );
		}
		
		//lobby animations
		if (!_config._disableCardsAnimationRotations && _timeCurrentAnimationRotationStarted >= 0) {
		    if (_currentlyAnimatingTiles.Count == 0 || Time.unscaledTime > _timeCurrentAnimationRotationStarted + _totalAnimTime)
		    {
		        // Wraps modulo the cards per rotation, e.g. with 3 it runs 0, 1, 2, 0; unscaled
		        // time keeps it independent of Time.timeScale.
		        _currentAnimationRotationIndex = (_currentAnimationRotationIndex + 1) % _cardsPerAnimationRotation;
		        if( OnAnimationIndexChanged != null ) OnAnimationIndexChanged( _currentAnimationRotationIndex );
		        _timeCurrentAnimationRotationStarted = Time.unscaledTime;
		    }
		}
	}

	private void SetUpAnimationRotation() {
	    _timeCurrentAnimationRotationStarted = Time.unscaledTime;
	    // E.g. 2 s per animation and 3 loops give a 6 s rotation step.
	    _totalAnimTime = GameSettings.instance._lobby._cardAnimationTime * GameSettings.instance._lobby._cardAnimationLoopNumber;
        
	    UITileNew tile = null;
	    if (GameSettings.instance._useInfiniteLobby) {
	        // In the infinite lobby, siblings are reordered without changing _tiles, so the tile
	        // is read by hierarchy position instead.
	        var currentTiles = _tilesGrid.GetComponentsInChildren<UITileNew>();
	        if (currentTiles != null && currentTiles.Length > _currentCenteredTheme) {
	            tile = currentTiles[_currentCenteredTheme];
	        }
	    } else {
	        if (_currentCenteredTheme < _tiles.Count) {
	            tile = _tiles[_currentCenteredTheme];
	        }
	    }

		if( tile != null && tile._rotator != null ) {
			// Starting from the centred tile's rotator index keeps its current card in step.
			_currentAnimationRotationIndex = tile._rotator._index;
		} else {
			_currentAnimationRotationIndex = 0;
		}

		_currentlyAnimatingTiles = new List<UITileNew>();

	    if( OnAnimationIndexChanged != null ) OnAnimationIndexChanged( _currentAnimationRotationIndex );
	}

	/// <summary>
	/// Outside the infinite lobby this is always true; inside it, it is true once the expected
	/// count is loaded, or after 3.5 s, which is the only way out while
	/// _initialTilesInLoadingTrigger is 0.
	/// </summary>
	public bool CheckForInitialTilesLoaded() {
	    if (GameSettings.instance._useInfiniteLobby) {
			//we haven't spawned the art yet, also, check for a time out np
	        if (_initialTilesInLoadingTrigger > 0 && _tilesLoaded >= _initialTilesInLoadingTrigger) {
	            return true;
	        }
            //time out for devices that don't move much, SHOULD prevent a soft-lock
	        if (Time.time - _extraTimeToLoadTilesStart > 3.5f) {
	            return true;
	        }
	        return false;
	    }

	    return true;
	}

	/// <summary>
	/// Scans forward from the centred tile to the first off-screen tile or the end, then backward
	/// the same way, preparing each visible tile. E.g. centre 4 with tiles 3 to 6 visible gives
	/// start 3, end 6 and 7 - 3 = 4 tiles.
	/// </summary>
	public void GetVisibleTilesForSlideIn() {
	    bool atStart = false;
	    bool atEnd = false;
	    int endIndex = 0;
		int i = 0;
		int tilesCount = _tiles.Count;
		while( !atEnd ) {
			int next = _currentCenteredTheme + i;
			if( next < tilesCount ) {
				if( _tiles[ next ].IsTileOffScreen() ) {
					atEnd = true;
					endIndex = next - 1; //current tile is still on screen
				} else {
					_tiles[ next ].SetUpForSlideIn();
				}
			} else {
				atEnd = true;
				endIndex = next - 1; //current tile is still on screen
			}

			++i;
		}
		
		i = 0;
		//do the preceding tiles next
		while( !atStart ) {
			int prev = _currentCenteredTheme - i;
			if( prev >= 0 ) {
				if( _tiles[ prev ].IsTileOffScreen() ) {
					atStart = true;
					_slideStartIndex = prev + 1; //current tile is still on screen
				} else {
					_tiles[ prev ].SetUpForSlideIn();
				}
			} else {
				atStart = true;
				_slideStartIndex = prev + 1; //current tile is still on screen
			}
			
			++i;
		}

		// If the centred tile is itself off screen, end is centre - 1 and start centre + 1, so the
		// count is -1 and nothing slides.
		_totalTilesToSlide = ( endIndex + 1 ) - _slideStartIndex;
	}

	/// <summary>
	/// Slides tiles in one at a time, animTime apart; only the last gets the true flag.
	/// </summary>
	public IEnumerator SlideInVisibleTiles() {
		float animTime = 0.3f;
		if( GameSettings.instance._isSlotsVacation ) {
			animTime = 0.1f;
		}

		for( int i = 0; i < _totalTilesToSlide; ++i ) {
			if( i == _totalTilesToSlide - 1 ) {
				_tiles[_slideStartIndex + i].SlideIn( animTime , true );
			} else {
				_tiles[_slideStartIndex + i].SlideIn( animTime );
			}
			yield return new WaitForSeconds( animTime );
		}

		_tileSlideCor = null;
	}

	/// <summary>
	/// Stored for Build or JumpToThemeAfterBuildCor to apply later through ApplyNextThemeToPlay.
	/// </summary>
	public void SetNextThemeToPlay(string nextTheme, bool playImmediately = true, bool fromTournament = false) {
		_nextThemeToPlay = nextTheme;
		_hasThemeToPlay = playImmediately;
		_fromTournament = fromTournament;
	}

	public bool _fromTournament;

	/// <summary>
	/// Returns the tile index of the theme, or -1 when the theme is not found or its tile is
	/// inactive; promo tiles are skipped. With fromBuild in the infinite lobby, it jumps instantly
	/// to the tile before but still returns i.
	/// </summary>
	public int SelectTheme(string theme, bool startPlaying = false, float time = 0f, bool fromPromo = false, bool fromBuild = false) {
		for( int i = 0, length = _tiles.Count; i < length; ++i ) {
			if( _tiles[i]._isPromo ) continue;

			if( _tiles[i]._theme._id == theme ) {
				if( _tiles[i].gameObject.activeSelf == false ) {
					FC.Debug.Log( "UILobby: SelectTheme: No quest on theme: " + theme + ", so not jumping" );
					return -1;
				} else {
					if( GameSettings.instance._useInfiniteLobby && fromBuild ) {
						int previousTheme = i - 1;
						if( previousTheme < 0 ) previousTheme = _tiles.Count - 1;
						JumpToTheme( previousTheme, startPlaying, 0f );
					} else {
						JumpToTheme( i, startPlaying, time );
						FC.Debug.Log( "UILobby.SelectTheme: " + theme + " startPlaying=" + startPlaying );
					}
					return i;
				}
			}
		}
		FC.Debug.Log( "UILobby.SelectTheme: error! couldn't find theme. " + theme + " tilesCount=" + _tiles.Count );
		return -1;
	}

	/// <summary>
	/// diff is the world x distance from the tile to the screen middle; shifting the grid by it
	/// centres the tile.
	/// </summary>
	private void JumpToTheme( int index, bool startPlaying = false, float time = 0f ) {
		// calculate new pos of tilesGrid
		var diff = ( Brain.GetMiddleScreenPosition().x - _tiles[index]._t.position.x );

		if( !GameSettings.instance._useInfiniteLobby ) {
			var tilesGridArr = new Vector3[4];
			var maskArr = new Vector3[4];

			_tilesGridRectT.GetWorldCorners( tilesGridArr );
			_scrollRect.gameObject.GetComponent<RectTransform>().GetWorldCorners( maskArr );

			//make sure whe aren't scrolling past the scrollview
			int direction = ( diff > 0 ) ? 1 : 2;
			float maxAbsoluteValue = maskArr[direction].x - tilesGridArr[direction].x;
			if( Math.Abs( diff ) > Math.Abs( maxAbsoluteValue ) ) diff = maxAbsoluteValue;
		}
		float newX = _tilesGrid.transform.position.x + diff;
		
		// A zero time moves at once; otherwise DOTween animates and the pending entry happens on
		// completion.
		if( time == 0f ) {
			_tilesGrid.transform.position = new Vector3( newX, _tilesGrid.transform.position.y, 0 );
			if( startPlaying ) {
				_enterOnUnlock = _tiles[index];
				SetLockStatus( false );
			}
		} else {
			_tilesGrid.transform.DOMoveX( newX, time ).SetEase( Ease.OutCubic ).OnComplete( () => {
				if( startPlaying ) {
					_enterOnUnlock = _tiles[index];
					SetLockStatus( false );
				}
				Canvas.ForceUpdateCanvases();
			} );
		}
	}

	/// <summary>
	/// Refreshes lock state, stars, tag and quest line of every non-promo tile and makes it
	/// visible; it does nothing while the lobby is inactive or before tiles exist.
	/// </summary>
	public void ResetTags(bool forceResetData = false) {
		if (!gameObject.activeSelf)
		{
		    return;
		}

		if( _tiles == null ) return;

		bool perThemeUnlock = GameSettings.instance._unlockThemesByLevel;
		int themeIndex = 0;

		for( int i = 0, length = _tiles.Count; i < length; ++i ) {
			if( _tiles[i]._isPromo ) continue;
			_tiles[i].gameObject.SetActive( true );
			if( forceResetData ) {
				if( perThemeUnlock) {
					// themeIndex counts only non-promo tiles, so with a promo at 0 the tile at
					// _tiles[1] reads settings index 0.
					_tiles[ i ]._settings = GameSettings.instance.GetThemeSettings( themeIndex );
				} else {
					_tiles[ i ]._settings = GameSettings.instance.GetThemeSettings( _tiles[ i ]._theme._id );
				}
			}
			_tiles[i].ResetLockedStatus();
			_tiles[i].SetMasteryStars();
			_tiles[i].ResetTag();
			_tiles[i].ResetQuestLine();
			themeIndex++;
		}
	}

	public void SetThemeUnlockPromo() {
		ResetTags();
	}

	/// <summary>
	/// Unlocking enters the pending tile: if its art is cleared, entry waits for the art to load;
	/// otherwise a click is sent with a null event.
	/// </summary>
	public void SetLockStatus( bool locked ) {
		_locked = locked;	

		if( _enterOnUnlock != null && !locked ) {
			_enterOnUnlock._fromTournament = _tryEnterTournament;
			if (_enterOnUnlock.IsCleared)
			{
			    _enterOnUnlock._enterAfterArtLoad = true;
			}
			else
			{
			    _enterOnUnlock.OnPointerClick(null);
			}
			_enterOnUnlock = null;
		}
	}

	public void Reset() {
		ResetTags();
		// Unless _isDorbetor is set, the lobby also jumps to the first theme.
		if( !GameSettings.instance._isDorbetor ) SelectTheme( UiManager.GetFirstTheme() );
	}

	public void LockScrolling( bool lockScrolling ) {
		// Turning off raycast blocking stops input from reaching the scroll rect.
		var canvasGroup = _scrollRect.GetComponent<CanvasGroup>();
		if( canvasGroup == null ) FC.Debug.LogError( "There's no canvas group on the scroll rect! Something is VERY WRONG!" );
		else canvasGroup.blocksRaycasts = !lockScrolling;
	}

	/// <summary>
	/// Clears art on every tile except the active theme's; tiles without a theme are logged and
	/// left alone.
	/// </summary>
	public void ClearTiles( string activeThemeId ) {
		for( int i = 0, length = _tiles.Count; i < length; ++i ) {
			var tile = _tiles[i];
			if( tile != null && tile._theme != null ) {
				if( tile._theme._id != activeThemeId ) {
					tile.ClearTile(true);
				}
			} else {
				FC.Debug.LogError( "Tile is null" );
			}
		}
	}

	/// <summary>
	/// _firstBuild is cleared even when the lobby is already inactive, so a later Show never
	/// repeats first-time setup.
	/// </summary>
	public void Hide() {
		if( BrainForPausing._appIsQuitting ) return;
		_firstBuild = false;
		if( !gameObject.activeSelf ) return;
		_loadingTrigger._active = true;
		_secondaryLoadingTrigger.gameObject.SetActive( false );

		// The TileClicked layout is restored before tiles are cleared and the lobby is
		// deactivated.
		if( _hideCleanup != null ) {
			_hideCleanup();
			_hideCleanup = null;
		}

		//delete tiles
		DOTween.ToAlpha( () => _backgroundImage.color, x => _backgroundImage.color = x, 0f, .1f );

		for( int i = 0; i < _tiles.Count; ++i ) {
			_tiles[i].ClearTile(true, true);
		}

		// The promo tile is destroyed, so the next Build creates a fresh one.
		if( _promoTile != null ) {
			_tiles.Remove( _promoTile );
			Destroy( _promoTile.gameObject );
			_promoTile = null;
			if( OnSiblingOrderChanged != null ) OnSiblingOrderChanged();
		}

		gameObject.SetActive( false );
		_instantiatingTiles = false;
		_backgroundImage.sprite = null;

		_timeCurrentAnimationRotationStarted = -1;
		if( _addedPromoClosedCallback ) _addedPromoClosedCallback = false;
		
		UiManager.instance.UnloadAssets(close: true);
	}

	/// <summary>
	/// Every Show calls Build; _onAfterShow runs after Build and after _firstBuild is cleared.
	/// </summary>
	public void Show() {
		gameObject.SetActive( true );
		if( _firstBuild ) {
			SetUpInitialThemeData();
			SetUpThemeTagOverrides();
			CreateGameSpecificObject();
		}
		DOTween.ToAlpha( () => _backgroundImage.color, x => _backgroundImage.color = x, 1f, .1f );
		LockScrolling( false );
		Build();

		_firstBuild = false;

		if( _onAfterShow != null ) _onAfterShow();
	}

	public event Action _onAfterShow;

	/// <summary>
	/// Loads the object named in the footprint from Resources, parents it to the lobby and puts it
	/// at the world origin.
	/// </summary>
	private void CreateGameSpecificObject() {
		if( GameSettings.instance._footprint.tiledLobbyGameSpecificObject != string.Empty ) {
			var lobbyObject = Resources.Load( GameSettings.instance._footprint.tiledLobbyGameSpecificObject ) as GameObject;
			if( lobbyObject != null ) {
				_gameSpecificObject = Instantiate( lobbyObject );
			}
			if( _gameSpecificObject != null ) {
				_gameSpecificObject.transform.parent = transform;
				_gameSpecificObject.transform.position = Vector3.zero;
			}
		}
	}

	private void DestroyGameSpecificObject() {
		if( _gameSpecificObject != null ) {
			Destroy( _gameSpecificObject );
		}
	}

	/// <summary>
	/// Infinite-lobby wrap: moves the first or last tile one scaled cell past the other end and
	/// makes it the last or first sibling; e.g. cell 300, spacing 20 and scale 0.5 give 160 world
	/// units.
	/// </summary>
	public void MoveFirstOrLastSiblingToOtherEnd( bool movingFirstSibling ) {
		var firstSibling = _tilesGrid.transform.GetChild(0);
		var lastSibling = _tilesGrid.transform.GetChild(_tiles.Count - 1);
		if( movingFirstSibling ) {
			firstSibling.transform.position = new Vector3( lastSibling.transform.position.x + ( _tilesGrid.cellSize.x + _tilesGrid.spacing.x ) * _tilesGrid.transform.localScale.x, lastSibling.transform.position.y, 0 );
			firstSibling.SetAsLastSibling();
		} else {
			lastSibling.transform.position = new Vector3( firstSibling.transform.position.x - ( _tilesGrid.cellSize.x + _tilesGrid.spacing.x ) * _tilesGrid.transform.localScale.x, firstSibling.transform.position.y, 0 );
			lastSibling.SetAsFirstSibling();
		}
		OnSiblingOrderChanged();
	}

	/// <summary>
	/// Slides the grid one cell to the left after 1 s over 1.5 s, undoing the previous-tile
	/// centring from Build, and returns the loading trigger to x = 0; the entering flag is cleared
	/// at the end, or at once when there was no last theme.
	/// </summary>
	public void InfiniteLobbyIntroAnimation() {
		if( _lastThemeIndex >= 0 ) {
			float diff = _tilesGrid.cellSize.x + _tilesGrid.spacing.x;
			_tilesGrid.transform.DOMoveX( _tilesGrid.transform.position.x - diff, 1.5f ).SetEase( Ease.OutExpo ).SetDelay( 1.0f ).OnComplete( () => {
				UiManager.instance._enteringLobbyAnimationsPlaying = false;
			} );
			_loadingTrigger.transform.DOLocalMoveX( 0, 1.5f );
		} else {
			UiManager.instance._enteringLobbyAnimationsPlaying = false;
		}
	}
	
	/// <summary>
	/// Centres the tapped tile, fades the others, disables difficulty buttons, fades in the loading
	/// panel and plays its animation, then waits for _loaded; undo steps go to _hideCleanup for
	/// Hide.
	/// </summary>
	public IEnumerator TileClicked(UITileNew tile) {
		float moveTime = 0.25f;
		// With moveTime 0.25 s, panelDelay is 0.0625 s and panelFadeTime 0.1875 s, so the loading
		// panel fade ends together with the tile move.
		float panelDelay = moveTime * 0.25f;
		float panelFadeTime = moveTime - panelDelay;

		_scrollRect.enabled = false;
		
		//hide lobby UI
		if (_container != null) _container.ToggleCloseButton(false);

		//stop moving the tiles
		RectTransform content = _scrollRect.content;
		Vector2 startContentPos = content.anchoredPosition;

		//animate the tapped tile to the center
		float contentOffset = content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x;
		float tileX = tile.GetComponent<RectTransform>().anchoredPosition.x;
		// Shifts content left by the distance from the first child to the tile; e.g. tileX 900,
		// first child at 100 and scale 1 give -800.
		float desiredX = (tileX - contentOffset) * -1 * content.localScale.x;
		FC.Debug.Log( "TileCLicked: contentOffset=" + contentOffset.ToString( "N2" ) + ", tileX=" + tileX.ToString( "N2" ) + ", desiredX=" + desiredX.ToString( "N2" ) );
		content.DOAnchorPosX( desiredX, moveTime ).SetEase( Ease.InCubic );

		//hide other tiles
		Transform tileT = tile._t;
		int length = content.childCount;
		for( int i = 0; i < length; ++i ) {
			Transform other = content.GetChild(i);

			if ( other == tileT ) continue;

			// Every other content child is expected to have a CanvasGroup to fade.
			CanvasGroup cg = other.GetComponent<CanvasGroup>();
			cg.DOFade( 0f, moveTime );
		}

		//disable difficulty buttons while tile is clicked
		Button[] difficultyButtons = GetComponentInChildren<QuestStarSelect>().GetComponentsInChildren<Button>();
		for( int i = 0, len = difficultyButtons.Length; i < len; ++i ) {
			difficultyButtons[i].interactable = false;
		}

		//setup the selection
		yield return new WaitForSeconds( panelDelay );

		ThemeSelectorAnimation loadingAnim = _loadingPanel.GetComponent<ThemeSelectorAnimation>();
		loadingAnim.Fill( tile._theme );
		CanvasGroup loadingPanelCG = _loadingPanel.GetComponent<CanvasGroup>();
		loadingPanelCG.alpha = 0f;
		_loadingPanel.SetActive( true );
		loadingPanelCG.DOFade( 1f, panelFadeTime );

		yield return new WaitForSeconds( panelFadeTime );
		
		//start animations
		loadingAnim.PlayAnimation( tile.transform, tile._theme );

		// The closure keeps the content, its starting position and the buttons, so Hide can
		// restore them later.
		_hideCleanup = () => {
			_scrollRect.enabled = true;
			content.anchoredPosition = startContentPos;

			//show other tiles
			length = content.childCount;
			for( int i = 0; i < length; ++i ) {
				Transform other = content.GetChild(i);
				CanvasGroup cg = other.GetComponent<CanvasGroup>();
				cg.alpha = 1f;
			}

			//hide loading info
			_loadingPanel.SetActive( false );
			_loadingPanel.GetComponent<CanvasGroup>().alpha = 0f;

			//enable difficulty buttons
			for( int i = 0, len = difficultyButtons.Length; i < len; ++i ) {
				difficultyButtons[i].interactable = true;
			}
			
			if (_container != null) _container.ToggleCloseButton(true);
		};

		while( !loadingAnim._loaded ) yield return null;
	}
}
