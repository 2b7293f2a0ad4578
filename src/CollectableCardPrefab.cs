/*
 * Fills one collectable card tile from a CollectableCard: name, rarity-based background and star
 * sprites, an optional count badge, and either a downloaded card image or an inactive placeholder.
 * Awake caches the transform and finds or adds the FCQuadSpriteDownload that Set later uses, so
 * Awake must run before Set. A card counts as owned when count is above zero or forceActive is
 * true. Owned cards get coloured stars and a download; others get dimmed stars, the placeholder
 * and an inactive name background.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectableCardPrefab : MonoBehaviour
{
    [HeaderAttribute("UI")]
    public CanvasGroup _canvasGroup;
    public GameObject _countRoot;
    public TextBoxProxy _countText;
    public TextBoxProxy _nameText;
    public Image _nameBg;
    public Image[] _bgImages;
    public Image[] _stars;
    public RawImage _cardImage;
    public GameObject _cardLoadingSpinner;
    public GameObject _inactiveCardImage;

    [HeaderAttribute("Alternate Sprites")]
    public Sprite[] _backgroundSprites;
    public Sprite _nameBgSprite;
    public Sprite[] _nameBackgroundInactiveSprites;
    public Sprite _inactiveStarSprite;
    public Sprite[] _starSprites;

    [HideInInspector]
    public Transform _t;
    private CollectableCard _card;

    private FCQuadSpriteDownload _cardImageDownload;

    private void Awake()
    {
        _t = transform;
        // Prefers a downloader already in the hierarchy; only a newly added one gets wired to
        // _cardImage here.
        _cardImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();

        if (_cardImageDownload == null)
        {
            _cardImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
            _cardImageDownload._image = _cardImage;
            _cardImageDownload._preserveAspectRatio = false;
        }
    }

    public void Set(CollectableCard card, int count, bool forceActive)
    {
        _card = card;
        _nameText.text = card._name;
        var rarity = card._displayRarity;

        // Stars are dimmed only when the card is neither owned nor forced active, matching the
        // image branch below.
        SetStars(card._stars, rarity, count == 0 && !forceActive);

        for (int i = 0, n = _bgImages.Length; i < n; i++)
        {
            // The rarity indexes _backgroundSprites directly, so every rarity value needs a
            // matching sprite entry.
            _bgImages[i].sprite = _backgroundSprites[rarity];
        }

        if (count > 0 || forceActive)
        {
            _nameBg.sprite = _nameBgSprite;
            _inactiveCardImage.SetActive(false);

            // The spinner stays visible until the OnLoad handler hides it and reveals the card
            // image.
            _cardLoadingSpinner.SetActive(true);
            _cardImageDownload.OnLoad += () =>
            {
                _cardLoadingSpinner.SetActive(false);
                _cardImage.gameObject.SetActive(true);
            };
            _cardImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(card.FullFileName, DownloadRequestSource.CollectibleCards);
        }
        else
        {
            _inactiveCardImage.SetActive(true);
            // Inactive name backgrounds are picked inversely: any rarity above zero uses entry 0,
            // rarity 0 uses entry 1.
            _nameBg.sprite = rarity > 0 ? _nameBackgroundInactiveSprites[0] : _nameBackgroundInactiveSprites[1];
        }

        // The badge depends on count alone, so a forced-active card with count 0 still shows no
        // badge.
        if (count > 0)
        {
            _countRoot.SetActive(true);
            _countText.text = "x" + count;
        }
        else
        {
            _countRoot.SetActive(false);
        }
    }

    private void SetStars(int count, int rarityIndex, bool inactive)
    {
        // For example, with count 3 and five star images, the first three are shown with this
        // sprite and the last two are hidden.
        var starSprite = inactive ? _inactiveStarSprite : _starSprites[rarityIndex];

        for (int i = 0; i < _stars.Length; i++)
        {
            if (i < count)
            {
                _stars[i].gameObject.SetActive(true);
                _stars[i].sprite = starSprite;
            }
            else
            {
                _stars[i].gameObject.SetActive(false);
            }
        }
    }
}
