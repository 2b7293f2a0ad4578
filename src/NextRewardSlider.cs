/*
 * Announces the next unlock (free max bet, pinata or theme) by sliding a banner in, holding it,
 * sliding it out and resetting it. ShowSlider picks a Show method by reward type. Each Show method
 * fills a text template, switches on its own visual and calls PlaySlideAnimation. Hide turns every
 * reward visual back off, so any type can be shown next. Awake must run before any show, because
 * it records the on-screen x that the slide-in targets.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NextRewardSlider : MonoBehaviour
{
	public const string LEVEL_REPLACE = "%LEVEL%";
	public const string REWARD_REPLACE = "%REWARD%";
	public const string COLOR_REPLACE = "%COLOR%";

	public Transform _root;
	public GameObject _freeMaxBetImage;

	public Image _pinataImage;
	
	public GameObject _themeRoot;
	public RawImage _themeImage;
	public GameObject _themeLoadingSpinner;

	public TextBoxProxy _bottomText;
	public TextBoxProxy _topText;

	[Header("Animation Tuning")]
	public float _offScreenPos;
	public float _animInTime;
	public float _animOutTime;
	public Ease _animationEase;
	public float _holdTime;
	public float _delay;

	[Header("Font Colors")]
	public string _bottomColor;
	public string _topColor;

	[Header("Unlock Strings")]
	public string _freeMaxBetUnlock;
	public string _pinataUnlock;
	public string _themeUnlock;

	float _onScreenPos;
	FCQuadSpriteDownload _themeImageDownload;

	void Awake()
	{
		// Position off the screen
		_onScreenPos = _root.localPosition.x;
		_root.localPosition = new Vector3(_offScreenPos, _root.localPosition.y, _root.localPosition.z);
		_root.gameObject.SetActive(false);

		// Setup theme image download
		_themeImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();
		// GetComponentInChildren also searches this object. Only a newly added downloader is
		// pointed at _themeImage; an existing one keeps its own _image.
		if (_themeImageDownload == null)
		{
			_themeImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
			_themeImageDownload._image = _themeImage;
		}
	}

	public void ShowSlider(NextRewardSliderManager.NextRewardEntry entry)
	{
		switch (entry._type)
		{
			case NextRewardSliderManager.RewardType.FreeMaxBet:
				ShowFreeMaxBet(entry._level);
				break;
			case NextRewardSliderManager.RewardType.Pinata:
				ShowPinata(entry._level, entry._pinataRank);
				break;
			case NextRewardSliderManager.RewardType.Theme:
				ShowTheme(entry._level, entry._themeId);
				break;
			default:
				FC.Debug.LogError("NextRewardSlider.ShowSlider: No show logic for reward type: " + entry._type);
				break;
		}
	}

	void ShowFreeMaxBet(int level)
	{
		// For example, a template "REACH %LEVEL%" with level 12 gives "REACH 12". Any %COLOR%
		// placeholders are left for SetText.
		string topText = _freeMaxBetUnlock.Replace(LEVEL_REPLACE, level.ToString());
		SetText(topText);
		_freeMaxBetImage.SetActive(true);
		PlaySlideAnimation();
	}

	void ShowPinata(int level, int rank)
	{
		string topText = _pinataUnlock.Replace(LEVEL_REPLACE, level.ToString());
		// rank indexes both _pinataNames and _pinataSprites, so it must be in range for both
		// arrays.
		string rewardText = GameSettings.instance._footprint._pinataNames[rank];
		// A pinata name "gold" becomes "NEW GOLD PINATA" in place of %REWARD%.
		topText = topText.Replace(REWARD_REPLACE, "NEW " + rewardText.ToUpper() + " PINATA");
		SetText(topText);
		_pinataImage.gameObject.SetActive(true);
		_pinataImage.sprite = GameSettings.instance._footprint._pinataSprites[rank];
		PlaySlideAnimation();
	}

	void ShowTheme(int level, string themeId)
	{
		string topText = _themeUnlock.Replace(LEVEL_REPLACE, level.ToString());
		SlotMachineLobbyConfig lobbyConfig = GameSettings.instance.GetThemeLobbyConfig(themeId);
		topText = topText.Replace(REWARD_REPLACE, lobbyConfig._name.ToUpper());
		SetText(topText);
		_themeRoot.SetActive(true);
		// The handler is taken off before it is added, so repeated shows keep only one.
		_themeImageDownload.OnLoad -= OnThemeImageLoaded;
		_themeImageDownload.OnLoad += OnThemeImageLoaded;
		// The slide starts without waiting for the download. The spinner stays visible until
		// OnLoad calls OnThemeImageLoaded.
		_themeImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(TournamentDataManagerModel.IconFilenameForTheme(themeId), DownloadRequestSource.NextRewardSlider);
		PlaySlideAnimation();
	}

	void OnThemeImageLoaded()
	{
		_themeLoadingSpinner.SetActive(false);
		_themeImage.gameObject.SetActive(true);
	}

	void PlaySlideAnimation()
	{
		_root.gameObject.SetActive(true);
		// The banner is on screen for about _delay + _animInTime + _holdTime + _animOutTime
		// seconds; the hold timer starts only after the slide-in completes.
		_root.DOLocalMoveX(_onScreenPos, _animInTime).SetEase(_animationEase).SetDelay(_delay).OnComplete(() =>
		{
			HelperMethods.CallAfterDelay(Hide, _holdTime);
		});
	}

	void SetText(string text)
	{
		// Both boxes get the same text, each with its own color string put in place of %COLOR%.
		_bottomText.text = text.Replace(COLOR_REPLACE, _bottomColor);
		_topText.text = text.Replace(COLOR_REPLACE, _topColor);
	}

	void Hide()
	{
		// The slide-out uses the tween's default ease, not _animationEase. The reset also shows
		// the spinner again, ready for the next theme download.
		_root.DOLocalMoveX(_offScreenPos, _animOutTime).OnComplete(() =>
			{
				_root.gameObject.SetActive(false);
				_freeMaxBetImage.SetActive(false);
				_pinataImage.sprite = null;
				_pinataImage.gameObject.SetActive(false);
				_themeImage.texture = null;
				_themeImage.gameObject.SetActive(false);
				_themeLoadingSpinner.SetActive(true);
				_themeRoot.SetActive(false);
			});
	}
}
