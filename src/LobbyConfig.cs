/*
 * Holds the serializable lobby card settings: card animation counts and timings, phone and tablet
 * placement values, tag positions, movement settings and the card resource prefix. Values come in
 * flag/value pairs and phone/tablet pairs. GetLobbyCardResourceName builds the resource name for a
 * theme's card from a prefix and the theme id.
 */
using UnityEngine;

[System.Serializable]
public class LobbyConfig
{
	public const string DEFAULT_LOBBY_CARD_RESOURCE_PREFIX = "lobbycard-";
	public bool _animatedCards = true;
	public int _itemsPerColumn = 1;
	public bool _disableCardsAnimationRotations = false;
	public int _cardsPerAnimationRotation = 4;
	public int _cardsPerAnimationTabletRotation = 3;
	public int _cardAnimationLoopNumber = 3;
	public float _cardAnimationTime = 2f;

	/// <summary>
	/// Each _use flag is paired with the value that follows it, and most values have a separate
	/// tablet variant.
	/// </summary>
	public bool _useYPos = false;
	public float _yPos = 0f;
	public bool _useTabletYPos = false;
	public float _tabletYPos = 0f;
	public bool _useHeight = false;
	public float _height = 0f;
	public bool _useTabletHeight = false;
	public float _tabletHeight = 0f;
	public bool _useCustomCellSize = false;
	public Vector2 _customCellSize = new Vector2(0f, 0f);
	public bool _useCustomScale = false;
	public Vector3 _customScale = new Vector3(1f, 1f, 1f);
	public bool _useCustomScaleTablet = false;
	public Vector3 _customScaleTablet = new Vector3(1f, 1f, 1f);
	public bool _useCustomPadding = false;
	public RectOffset _customPadding = null;
	public Vector2 _spacing = new Vector2(-13f, 0f);
	public bool _useCustomSpacingTablet = false;
	public Vector2 _spacingTablet = new Vector2(-13f, 0f);
	public Vector2 _animationTriggerPhonePosition = new Vector2(0f, 0f);
	public float _animationTriggerPhoneWidth = 0f;
	public Vector2 _animationTriggerTabletPosition = new Vector2(0f, 0f);
	public float _animationTriggerTabletWidth = 0f;

	public bool _hasPromo = true;
	public Vector2 _tagPos = new Vector2(0f, 0f);
	public Vector2 _secondaryTagPos = new Vector2(0f, 0f);
	public string _lobbyCardResourcePrefix;

	public LobbyMovementSettings _lobbyMovementSettingsPhone;
	public LobbyMovementSettings _lobbyMovementSettingsTablet;

	public bool _noSlideInOnLoad = false;
	public GameObject _tagsProvider;
	public Vector2 _masteryStarsPos;
	public bool _usingUguiTags = false;

	/// <summary>
	/// gs is only tested against null and is never read. The custom prefix is used only when
	/// GameSettings.instance or gs exists; otherwise the default prefix is used even if a custom
	/// one is set. For example, themeId "Foo" with no custom prefix gives "lobbycard-foo".
	/// </summary>
	public string GetLobbyCardResourceName(string themeId, GameSettings gs = null)
	{
		string prefix = null;
		if (GameSettings.instance != null || gs != null)
		{
			if (_lobbyCardResourcePrefix.IsNotEmpty())
			{
				prefix = _lobbyCardResourcePrefix;
			}
			else
			{
				prefix = DEFAULT_LOBBY_CARD_RESOURCE_PREFIX;
			}
		}
		else
		{
			prefix = DEFAULT_LOBBY_CARD_RESOURCE_PREFIX;
		}

		// The theme id is lower-cased, so ids that differ only in case map to the same resource. A
		// null themeId throws here.
		string path = string.Format("{0}{1}", prefix, themeId.ToLower());
		return path;
	}
}
