/*
 * Drives one purchasable package tile in the in-app store UI. The screen calls Init to attach
 * itself and optional promo info, then SetPackageData fills the labels from an IAPPackageData,
 * reading VIP multipliers from Brain and store prices from IAPManager; RefreshData repeats that
 * with the stored data. Each label may be a TextBoxProxy or a TextMeshProUGUI, and the proxy is
 * used when both are set. Clicking buy hands the tile back to IAPScreenV2 for purchase, while the
 * tag, image and star methods switch visual decorations.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class IAPPackage : MonoBehaviour {
	/// <summary>
	/// Placeholder tokens that are swapped for formatted totals inside the coin and gem format
	/// strings or label text.
	/// </summary>
	private const string COIN_TOTAL_REPLACE = "COIN_TOTAL";
	private const string GEM_TOTAL_REPLACE = "GEM_TOTAL";

	[SerializeField] private Transform _animationRoot;
	[SerializeField] private Transform _buyButton;
	[SerializeField] private TextMeshProUGUI _baseCreditAmount;
	[SerializeField] private TextBoxProxy _baseCreditAmountText;
	[SerializeField] private TextMeshProUGUI _symbol;
	[SerializeField] private TextMeshProUGUI _percentBonus;
	[SerializeField] private TextBoxProxy _percentBonusText;
	[SerializeField] private GameObject _percentBonusBanner;
	[SerializeField] private TextMeshProUGUI _totalCredits;
	[SerializeField] private TextBoxProxy _totalCreditsText;
	/// <summary>
	/// Format strings must contain the matching placeholder token, or the total is never inserted.
	/// </summary>
	[SerializeField] private string _totalCreditsFormatString = COIN_TOTAL_REPLACE;
	[SerializeField] private string _totalGemsFormatString = GEM_TOTAL_REPLACE;
	[SerializeField] private TextMeshProUGUI _beforeDollarPrice;
	[SerializeField] private TextBoxProxy _beforeDollarPriceText;
	[SerializeField] private TextMeshProUGUI _dollarPrice;
	[SerializeField] private TextBoxProxy _dollarPriceText;
	[SerializeField] private TextMeshProUGUI _vipPoints;
	[SerializeField] private TextBoxProxy _vipPointsText;
	[SerializeField] private TextMeshProUGUI _gemAmount;
	[SerializeField] private TextBoxProxy _gemAmountText;
	[SerializeField] private GameObject[] _packImage;

	/// <summary>
	/// Star groups keyed by _count; ShowStars and GetStar select entries by that value.
	/// </summary>
	[SerializeField] private List<LoyaltyStar> _loyaltyStars = new List<LoyaltyStar>();

	/// <summary>
	/// Pairs an Image with two sprites so a tag toggle can swap it between its normal and
	/// highlighted look.
	/// </summary>
	[System.Serializable] public struct HighlightImage {
		public Image _elementImage;
		public Sprite _normal;
		public Sprite _highlight;

		public void Highlight() {
			_elementImage.sprite = _highlight;
		}

		public void UnHighlight() {
			_elementImage.sprite = _normal;
		}
	}

	[System.Serializable] public class LoyaltyStar {
		public int _count;
		public GameObject _root;
		public Transform[] _stars;
	}

	public Transform _t;
	public LayoutElement _layoutElement;
	public float _widthDiff;
	public float _saleMinWidth;
	public ContentSizeFitter _percentBoxContentSizeFitter;
	public float _percentTextMaxSizeSale;
	public float _totalCreditsBoxSaleWidth;
	public RectTransform _totalCreditsBox;
	public bool _animateTagsOnShow;
	public RectTransform _hotTag;
	public RectTransform _bestBuyTag;
	public bool _colorizeVIPLevel = true;
	public HighlightImage[] _highlightImages;
	public string _bonusPercentPreText;
	public RectTransform _spinnerPosition;

	private IAPScreenV2 _iapScreen;

	public IAPPackageData _data {get; set;}
	public PromoInfo _promoInfo {get; private set;}

	void Awake()
	{
		_t = transform;
	}

	/// <summary>
	/// Must run before BuyButtonClicked, which dereferences the stored screen.
	/// </summary>
	public void Init( IAPScreenV2 iapScreen, PromoInfo promoInfo = null ) {
		_iapScreen = iapScreen;
		_promoInfo = promoInfo;
	}

	/**
	 * Handle player input then pass that along to the IAPScreen.
	 */

	public void BuyButtonClicked() {
		_iapScreen.SelectPackageAndPurchase( this );
		AnimateBuyButton();
	}

	public void RefreshData() {
		SetPackageData( _data );
	}

	/* setters */
	public void SetPackageData(IAPPackageData data, int index = 0) 
	{
		// Stores the data first so RefreshData can redraw the same package later.
		VipManagerModel vipManager = Brain.instance._vipManagerModel;
		_data = data;
		
		// update the symbol 
		if ( _symbol != null ) {
			if( GameSettings.instance._isSlotsVacation ) {
				_symbol.text = "X";
			} else {
				_symbol.text = "+";
			}
		}

		// update percentBonus
		double percentBonus = 0;
		// percentBonus stays 0 when neither bonus label exists, and the base credit check below
		// also reads it. In the default branch, data.percentBonus 2 with a VIP multiplier of 0.5
		// gives 2 * 1.5 - 1 = 2, shown as "+2%".
		if( _percentBonus != null || _percentBonusText != null )
		{
			if ( data.noMultiplier ) {
				// Dont include our vip multiplier in this, this is specifically for 
				// when the vip multiplier is applied elsewhere when the package is purchased. 
				// If we did apply the vip multiplier it would appear to be applied twice.
				percentBonus = data.percentBonus;
			} else if( GameSettings.instance._isSlotsVacation ) {
				percentBonus = data.percentBonus * ( 1 + vipManager.GetCurrentCoinPackageMultiplier() );
			} else if( GameSettings.instance._isDorbetor ) {
				// For some reason they choose to not add 1 here. Some funky math
				percentBonus = data.percentBonus;
			} else {
				percentBonus = data.percentBonus * ( 1 + vipManager.GetCurrentCoinPackageMultiplier() ) - 1;
			}

			string vipTextColor = "FFFFFF";
			if( VipManagerView.instance != null ) {
				vipTextColor = VipManagerView.instance.GetTextColorHexForLevel( vipManager.GetCurrentLevel());
			}
			// Tell us the purchasea amount adjusted for VIP, add Bon is VIP makes it possitive , but don't adjust numbers/msgs, except in special cases
			string percentBonusText = "+" + percentBonus.ToString("N0") + "%";

			if( _percentBonusText != null ) {
				_percentBonusText.text = percentBonusText;
			} else if( _percentBonus.text != null ) {
				_percentBonus.text = percentBonusText;
			}

			// Only hides the banner; nothing in this method turns it back on.
			if( percentBonus == 0 && _percentBonusBanner != null ) {
				_percentBonusBanner.SetActive( false );
			}
		}

		if( _baseCreditAmountText != null ) {
			// The custom format "##,#" yields an empty string for 0 and group separators
			// otherwise, so 25000 becomes "25,000" in an English culture.
			_baseCreditAmountText.text = data.baseCreditAmount.ToString("##,#");;

			// disable the text box/strike through for packages that don't have a real bonus
			if( _baseCreditAmountText.text == string.Empty || ( data.baseCreditAmount == data.finalCreditAmount && percentBonus == 0 ) ) {
				_baseCreditAmountText.gameObject.SetActive( false );
			}
		} else if( _baseCreditAmount != null ) {
			_baseCreditAmount.text = data.baseCreditAmount.ToString("##,#");
		}

		// update the vip points earned per purchase, this number does not need to be multiplied by two, if we are doing it ourselves
		if( _vipPoints != null || _vipPointsText != null ) {
			// The default wording adds a plus sign and a label, while the two game variants show
			// only the number, which GetFinalVIPPointsAmount has already scaled unless the package
			// has noMultiplier.
			string vipPointsFormat = "+{0} VIP POINTS";
			if ( GameSettings.instance._isSlotsVacation || GameSettings.instance._isDorbetor ) {
				vipPointsFormat = "{0}";
			}
			string vipPointsString = string.Format( vipPointsFormat, data.GetFinalVIPPointsAmount().ToString( "N0" ) );

			if( _vipPointsText != null ) {
				_vipPointsText.text = vipPointsString;
			} else {
				_vipPoints.text = vipPointsString;
			}
		}

		// update totalCredits
		double totalCredits = data.FinalCoinAmount( Brain.instance._vipManagerModel );
		if( _totalCreditsText != null ) {
			_totalCreditsText.text = _totalCreditsFormatString.Replace( COIN_TOTAL_REPLACE, totalCredits.ToString("##,#") );
		} else if( _totalCredits != null ) {
			// Without a proxy, the token is replaced in the label's current text, so the label
			// must still contain COIN_TOTAL when this runs.
			_totalCredits.text = _totalCredits.text.Replace( COIN_TOTAL_REPLACE, totalCredits.ToString("##,#") );
		}

		// Update the gems (if this package awards any)
		if ( _gemAmountText != null ) {
			_gemAmountText.text = _totalGemsFormatString.Replace( GEM_TOTAL_REPLACE, data.gemAmount.ToString("N0") );	
		} else if ( _gemAmount != null ) {
			_gemAmount.text = _gemAmount.text.Replace( GEM_TOTAL_REPLACE, data.gemAmount.ToString("N0") );	
		}

		// Update the dollar amount
		if( data == null || string.IsNullOrEmpty( data.sku ) ) {
			if( _dollarPriceText != null ) {
				_dollarPriceText.text = "??";
			} else {
				_dollarPrice.text = "??";
			}
		} else if( IAPManager.instance != null && IAPManager.instance._skuPrices != null && IAPManager.instance._skuPrices.ContainsKey( data.sku ) ) {
			if( _dollarPriceText != null ) {
				_dollarPriceText.text = IAPManager.instance._skuPrices[data.sku];
			} else {
				_dollarPrice.text = IAPManager.instance._skuPrices[data.sku];
			}
		} else {
			if( _dollarPriceText != null ) {
				_dollarPriceText.text = string.Format("{0:C}", data.dollarPrice);
			} else if( _dollarPrice != null ) {
				_dollarPrice.text = string.Format("{0:C}", data.dollarPrice);
			}
		}
	} //setPackageData

	/// <summary>
	/// With _animateTagsOnShow, showing a tag runs AnimateTag instead of SetActive, while hiding
	/// always deactivates directly. Both toggles also switch every highlight image, so whichever is
	/// called last decides the sprites.
	/// </summary>
	public void ToggleHotTag( bool highlight ) {
		if( _hotTag != null ) {
			if( _animateTagsOnShow && highlight ) {
				AnimateTag( _hotTag );
			} else {
				_hotTag.gameObject.SetActive( highlight );
			}
		}
		foreach( HighlightImage highlightImage in _highlightImages ) {
			if( highlight ) {
				highlightImage.Highlight();
			} else {
				highlightImage.UnHighlight();
			}
		}
	}

	public void ToggleBestBuyTag( bool highlight ) {
		if( _bestBuyTag != null ) {
			if( _animateTagsOnShow && highlight ) {
				AnimateTag( _bestBuyTag );
			} else {
				_bestBuyTag.gameObject.SetActive( highlight );
			}
		}

		foreach( HighlightImage highlightImage in _highlightImages ) {
			if( highlight ) {
				highlightImage.Highlight();
			} else {
				highlightImage.UnHighlight();
			}
		}
	}

	public void SetImage( int index ) {
		// Indexes past the end fall back to the last image, so index 7 with 3 images activates
		// element 2; other images are left as they are.
		_packImage[ index < _packImage.Length ? index : _packImage.Length - 1 ].SetActive( true );
	}

	public void ShowStars( int count ) {
		// Count 0 hides every group; otherwise only groups whose _count equals count are shown,
		// and all are hidden when none match.
		if( count == 0 ) {
			foreach( LoyaltyStar star in _loyaltyStars ) {
				star._root.SetActive( false );
			}
		} else {
			foreach( LoyaltyStar star in _loyaltyStars ) {
				if( star._count == count ) {
					star._root.SetActive( true );
				} else {
					star._root.SetActive( false );
				}
			}
		}
	}

	private void AnimateTag( Transform tagT ) {
		// From() makes the tag start at scale 2 and shrink to its current scale over 0.2 s after a
		// 1.2 s wait, activating it only when the tween starts. The rotation tween starts at 1.4
		// s, just after the scaling ends, and swings from -15 degrees on z back to the current
		// angle.
		DOTween.To( ()=> tagT.localScale, x=> tagT.localScale = x, new Vector3(2, 2, 2), .2f ).From().SetDelay( 1.2f ).OnStart( ()=>{
			tagT.gameObject.SetActive( true );
		} ).SetEase(Ease.OutBack);

		DOTween.To( ()=>tagT.eulerAngles, x=> tagT.eulerAngles = x, new Vector3(0,0,-15), .1f ).From().SetDelay( 1.4f ).SetEase(Ease.OutBack);
	}

	private void AnimateBuyButton() {
		if( !GameSettings.instance._isLights ) {
			return;
		}

		if( _buyButton == null ) {
			return;
		}
	}

	public LoyaltyStar GetStar( int count ) {
		// List.Find returns null when no star group has that count.
		return _loyaltyStars.Find(s => s._count == count);
	}
}
