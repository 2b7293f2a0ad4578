/*
 * Reward window that shows the coins and gems granted and, if enabled, the VIP points earned, with
 * a progress bar animated from the old tier to the current one. Set must run before the window is
 * shown. It fills the texts, works out the VIP level and points from before the award, draws the
 * bar in that starting state and stores the old and new levels for OnAfterShow to animate. Showing
 * starts a coin fountain and a delayed big-win sound. Hiding removes the fountain, fades or
 * cancels the sound and may open the trophy card window.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PostPurchaseDialog : WindowV2
{
    [Serializable]
    public class VIPLevelView
    {
        public Image _image;
        public TextBoxProxy _name;
    }

    private const string _awardedVIPStr = "+{0} VIP POINTS";
    private const string _toNextVIPStr = "{0} VIP POINTS TO NEXT TIER";

    public delegate void CreateDelegate(double coins, float vip, double gems, double stars, int cards);

    /// <summary>
    /// Raised at the end of Set with the same amounts, so listeners can add their own content after
    /// the standard texts are filled.
    /// </summary>
    public event CreateDelegate _OnCreate;

    public TextBoxProxy _title;
    public TextBoxProxy _buttonLabel;
    public GameObject _closeButton;

    [Header("Coins")]
    public TextBoxProxy _coinAmount;

    public TextBoxProxy _gemAmount;

    [SerializeField]
    private GameObject _vfx;

    public TextBoxProxy _awardedText;
    public TextBoxProxy _toNextText;

    public ProgressBarControl _progressBar;

    public GameObject _progressBarMaxLevel;

    public VIPLevelView _currentVIP;
    public VIPLevelView _nextVIP;

    public GameObject _vipLevelUpHighlight;

    [Header("VIP Status")]
    public bool _showVipStatus = true;

    [HideInInspector]
    public bool _canClose = true;

    /// <summary>
    /// Controls both the coin fountain and the delayed big-win sound in OnBeforeShow.
    /// </summary>
    public bool _showCoinFountain = true;

    public event Action _OnButtonClicked;

    private GameObject _coinRainPrefab;
    private GameObject _coinRain;

    // handling up the big win sound locally here
    private AudioSource _bigWinAudioSource = null;
    /// <summary>
    /// Non-null while the delay coroutine runs; OnBeforeHide stops it so the sound cannot start
    /// after hiding begins.
    /// </summary>
    private Coroutine _bigWinDelayCor = null;

    /// <summary>
    /// Stored by Set and read by OnAfterShow to run the tier animation.
    /// </summary>
    private int _animOldLevel;
    private int _animNewLevel;
    private IEnumerator _vipAnimationCor;

    /// <summary>
    /// True when Set received at least one card; hiding then opens the trophy card window.
    /// </summary>
    bool _showCardScreen = false;

    /// <summary>
    /// Must be called before showing; amounts left at their zero defaults hide their rows or skip
    /// the card window.
    /// </summary>
    public void Set(double finalCoinAmount, float finalVipPoints = 0, double gemAmount = 0, double loyaltyStars = 0, int numCards = 0)
    {
        double coinAmount = finalCoinAmount;
        VipManagerModel vipModel = Brain.instance._vipManagerModel;
        float vipPoints = finalVipPoints;
        _showCardScreen = numCards > 0;

        // Coin and gem boxes are hidden when their amount is not positive; amounts follow the
        // sprite tag with thousands separators and no decimals.
        FCUtils.SafeSetStatus(_coinAmount, coinAmount > 0);
        TextBoxProxy.SafeSetText(_coinAmount, string.Format("<sprite=0> {0:N0}", coinAmount));
        FCUtils.SafeSetStatus(_gemAmount, gemAmount > 0);
        TextBoxProxy.SafeSetText(_gemAmount, string.Format("<sprite=0> {0:N0}", gemAmount));

        if (_showVipStatus)
        {
            VipManagerView vipView = VipManagerView.instance;
            int curVipLevel = vipModel.GetCurrentLevel(); // could be different than animOldLevel
            // Points before the award are the current total minus the award, floored at 0, e.g.
            // 1500 total with 400 awarded gives 1100.
            int oldVipPoints = Mathf.Max((int)(vipModel.GetTotalPoints() - vipPoints), 0);
            int oldVipLevel = vipModel.GetLevelForPoints(oldVipPoints);
            int oldPointsInLevel;
            // Level 0 has no earlier levels, so all old points count toward its tier; otherwise
            // earlier levels' points are subtracted, e.g. 1100 with 1000 in earlier levels leaves
            // 100.
            if (oldVipLevel == 0)
            {
                oldPointsInLevel = oldVipPoints;
            }
            else
            {
                int oldPointsFromPrevLevels = vipModel.GetTotalPointsFromAllPreviousLevels(oldVipLevel);
                oldPointsInLevel = oldVipPoints - oldPointsFromPrevLevels;
            }

            bool isMaxLevel = (curVipLevel == vipModel.GetMaxLevel());

            // we'll use this later in the set vip and animatevip methods
            _animOldLevel = oldVipLevel;
            _animNewLevel = curVipLevel;

            // The ##,# format groups thousands with no decimals, e.g. 12345 shows as 12,345.
            _awardedText.text = string.Format(_awardedVIPStr, vipPoints.ToString("##,#"));
            if (_toNextText != null)
            {
                // At max level the line is blank; otherwise it shows the points still needed
                // within the current tier.
                string nextText = isMaxLevel ? string.Empty : string.Format(_toNextVIPStr, (vipModel.GetPointsForNextLevel() - vipModel.GetCurrentPointsForLevel()).ToString("N0"));
                _toNextText.text = nextText;
            }
            
            // The bar starts at the level and points from before the award, so the animation after
            // showing runs forward from there.
            SetVIP(vipView, oldVipLevel, oldPointsInLevel, vipModel.GetPointsForNextLevel(oldVipLevel), oldVipLevel == vipModel.GetMaxLevel());
            // Hidden when the player was already at max level and still is, since there is nothing
            // to fill.
            if (isMaxLevel && _animOldLevel == _animNewLevel)
            {
                FCUtils.SafeSetStatus(_progressBar, false);
            }
            // The level-up highlight shows only when the award moved the player to a new level.
            FCUtils.SafeSetStatus(_vipLevelUpHighlight, !(oldVipLevel == curVipLevel));
        }

        // hook for creating custom text in post purchase dialog
        if (_OnCreate != null)
        {
            _OnCreate(coinAmount, vipPoints, gemAmount, loyaltyStars, numCards);
        }
    }

    public void DisableCloseButton(Action onButtonClicked)
    {
        _OnButtonClicked = onButtonClicked;
        _closeButton.SetActive(false);
        _canClose = false;
    }

    public void OnButtonClicked()
    {
        // Runs the action from DisableCloseButton at most once, clearing it afterwards; with none
        // set, the press does nothing here.
        if (_OnButtonClicked != null)
        {
            _OnButtonClicked();
            _OnButtonClicked = null;
        }
    }

    #region vip animations
    /// <summary>
    /// Steps the bar through each tier from oldLevel to newLevel, waiting the bar's ease time per
    /// tier. Each tier after the first is redrawn empty. Earlier tiers fill to their full
    /// requirement, and the last fills to the current points in its tier. E.g. from level 2 to 4:
    /// level 2 fills to its max, level 3 is reset and filled to its max, and level 4 is reset and
    /// filled to the current points. Reaching the max level swaps the bar for the max-level marker.
    /// </summary>
    private IEnumerator AnimateVIP(int oldLevel, int newLevel)
    {
        VipManagerModel vipModel = Brain.instance._vipManagerModel;
        VipManagerView vipView = VipManagerView.instance;

        if (oldLevel != newLevel)
        {
            for (int level = oldLevel; level <= newLevel; level++)
            {
                if (level != oldLevel)
                {
                    bool isMaxLevel = (level == vipModel.GetMaxLevel());
                    SetVIP(vipView, level, 0, vipModel.GetPointsForNextLevel(level), isMaxLevel);
                }

                if (level == newLevel)
                {
                    AnimateTo(vipModel.GetCurrentPointsForLevel());
                }
                else
                {
                    AnimateTo(vipModel.GetPointsForNextLevel(level));
                }

                if (level == vipModel.GetMaxLevel())
                {
                    FCUtils.SafeSetStatus(_progressBar, false);
                    FCUtils.SafeSetStatus(_progressBarMaxLevel, true);
                }

                yield return new WaitForSeconds(_progressBar._easeTime);
            }
        }
        else
        {
            AnimateTo(vipModel.GetCurrentPointsForLevel());
        }

        if (newLevel == vipModel.GetMaxLevel())
        {
            FCUtils.SafeSetStatus(_progressBar, false);
            FCUtils.SafeSetStatus(_progressBarMaxLevel, true);
        }
    }

    private void AnimateTo(int points)
    {
        if (_progressBar != null)
        {
            _progressBar.SetValue(points, false);
        }
    }

    private void SetVIP(VipManagerView vipView, int level, int points, int pointsMax, bool isMaxLevel)
    {
        // Shows the given level and the next one, or the same level labelled MAX LEVEL at the top
        // tier, then sets the bar range to 0 through pointsMax and its value to points.
        _currentVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level);
        _currentVIP._name.text = vipView.GetColoredNameForVipLevel(level);

        if (!isMaxLevel)
        {
            _nextVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level + 1);
            _nextVIP._name.text = vipView.GetColoredNameForVipLevel(level + 1);
        }
        else
        {
            _nextVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level);
            _nextVIP._name.text = "MAX LEVEL";
        }

        if (_progressBar != null)
        {
            _progressBar.SetValueRange(0, pointsMax);
            _progressBar.SetValue(points, true);
        }
    }
    #endregion

    #region animations and visual effects

    protected override bool CanHide()
    {
        return _canClose;
    }

    protected override void OnBeforeShow()
    {
        if (_showCoinFountain)
        {
            ShowCoinFountain();
            // The sound waits 1.5 seconds after the fountain appears.
            _bigWinDelayCor = StartCoroutine(PlayBigWinSoundWithDelay(1.5f));
        }
    }

    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        if (_showVipStatus)
        {
            // Started only once the window has finished showing, using the levels Set stored.
            _vipAnimationCor = AnimateVIP(_animOldLevel, _animNewLevel);
            StartCoroutine(_vipAnimationCor);
        }
    }

    protected override void OnBeforeHide()
    {
        base.OnBeforeHide();
        HideCoinFountain();
        if (_bigWinAudioSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_bigWinAudioSource, 0.1f, 0f, 0f, false, true, true);
        }
        if (_bigWinDelayCor != null)
        {
            StopCoroutine(_bigWinDelayCor);
        }
        // The card window opens as this one begins to hide, and only when Set was given cards.
        if (_showCardScreen)
        {
            UiManager.instance.ShowTrophyCardGrantWindow(true, false);
        }
    }

    private IEnumerator PlayBigWinSoundWithDelay(float delay)
    {
        // With no valid big-win clip, nothing waits or plays and the field is cleared at once.
        if (FCSoundClip.IsValid(AudioPlayer.instance._globalAudio._bigWinSound))
        {
            yield return new WaitForSeconds(delay);
            AudioPlayer.instance.PlaySoundEffect(
               AudioPlayer.instance._globalAudio._bigWinSound,
               0.0f, 1.0f,
               (AudioSource aSrc) => { _bigWinAudioSource = aSrc; },
               (AudioSource a) => { _bigWinAudioSource = null; }
               );
        }
        // Cleared at the end, so OnBeforeHide only stops a coroutine that is still running.
        _bigWinDelayCor = null;
    }

    private void ShowCoinFountain()
    {
        // The prefab path comes from game settings; if nothing loads, no fountain is made.
        _coinRainPrefab = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
        if (_coinRainPrefab != null)
        {
            _coinRain = Instantiate(_coinRainPrefab);
            _coinRain.transform.position = new Vector3(transform.position.x, 0, 0); // put it in the middle
        }
    }

    private void HideCoinFountain()
    {
        if (_coinRain != null)
        {
            Destroy(_coinRain);
        }
    }

    public void ShowVFX()
    {
        FCUtils.SafeSetStatus(_vfx, true);
    }

    #endregion

    public void SetTitle(string titleValue)
    {
        // Replaces the title text only when a title box is assigned.
        if (_title != null)
        {
            _title.text = titleValue;
        }
    }
}
