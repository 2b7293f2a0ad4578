/*
 * Plays a reward sequence after a card grant. First it reveals the granted cards one at a time.
 * Each Continue press then shows one newly completed trophy, and if a season was just completed, a
 * season-complete reel with its prize follows. OnBeforeShow builds hidden card instances from
 * CardManagerModel.LastCardGrant and then clears the grant. OnAfterShow starts ShowCardAnimation,
 * which first waits for CardPackClicked when _useCardPackButton is set. ContinueButton steps
 * through LastTrophiesCompleted and then on to ShowSeasonComplete, while _animating,
 * _hasTrophiesToShow and the season flag keep CanHide refusing until every stage has played.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TrophyCardGrantWindow : WindowV2
{
    [Header("Prefabs")]
    public Transform _bgVfx;
    public CollectableCardPrefab _cardPrefab;
    public ParticleSystem _explodeVfx;

    [Header("UI")]
    public Transform _bgVfxRoot;
    public Transform _congratsRoot;
    public GameObject _congratsText;

    [Header("Card Panel")]
    public GameObject _cardPanel;
    public RectTransform _cardsRoot;
    public TextBoxProxy _cardGetText;
    public CanvasGroup _buttonsCanvasGroup;
    public GameObject _cardShowCaseButton;

    public Image _cardPack;
    public GameObject _tapText;

    [Header("Card Animation Config")]
    public float _congratsTextAnim;
    public float _congratsTextHold;
    public float _cardSpacingX;
    public float _cardWidth;
    public float _cardShowTime;
    public float _cardHoldTime;
    public float _cardShiftTime;

    [Header("Trophy Panel")]
    public GameObject _trophyPanel;
    public Transform _trophyRoot;
    public TextBoxProxy _trophyName;
    public CreditBalance _prizeAmount;
    public GameObject _trophyShowCaseButton;
    public Animator _trophyAnimator;
    public float _creditsAnimTime;
    public FollowPosition _follower;
    public Image _completeBackground;

    [Header("Season Complete Panel")]
    public GameObject _seasonPanel;
    public Transform _trophiesRoot;
    public CreditBalance _megaPrizeAmount;
    public GameObject _completeText;
    public Image _logoImage;
    public Image _checkmarkImage;
    public CanvasGroup _prizeRoot;
    public CanvasGroup _buttons;
    public GameObject _confettiVfx;
    public Image _lowerBackground;

    [Header("Season Complete Animation Config")]
    public float _logoShowTime;
    public float _logoHoldTime;
    public float _checkMarkShowTime;
    public float _checkMarkHoldTime;
    public float _trophySpacing;
    public float _firstTrophyShowTime;
    public float _trophyShiftTime;
    public float _trophyHoldTime;
    public float _lastTrophyHideTime;
    public float _prizeShowTime;
    public float _countUpTime;

    [Header("Sounds")]
    public FCSoundClip _cardRevealSound;
    public FCSoundClip _trophyGetSound;
    public FCSoundClip _countUpSound;

    [HideInInspector]
    public bool _useCardPackButton;

    /// <summary>
    /// Index of the next entry in CardManagerModel.LastTrophiesCompleted that ContinueButton will
    /// show; it only ever increases.
    /// </summary>
    int _rewardedTrophyIndex;
    /// <summary>
    /// True while LastTrophiesCompleted still has entries not yet shown; set in OnBeforeShow and
    /// cleared by ContinueButton when the index reaches the count.
    /// </summary>
    bool _hasTrophiesToShow;

    /// <summary>
    /// Loaded from Resources the first time it is needed, then reused by both ShowTrophyGet and
    /// ShowSeasonComplete.
    /// </summary>
    Transform _loadedTrophyPrefab;
    /// <summary>
    /// Loaded lazily by whichever of OnAfterShow, ShowTrophyGet or ShowSeasonComplete needs it
    /// first.
    /// </summary>
    TrophyCardsExtraSprites _extraSprites;

    /// <summary>
    /// One instance serves every trophy in the trophy panel; each later trophy overwrites its
    /// contents through SetTrophy.
    /// </summary>
    TrophyPrefab _instantiatedTrophy;
    /// <summary>
    /// Reward of the trophy currently shown, kept so DoPrizeAmountCountUp can animate the same
    /// amount later.
    /// </summary>
    double _currentTrophyReward;

    List<CollectableCardPrefab> _cardsToShow;
    /// <summary>
    /// Set by ShowSeasonComplete and read by ShowSeasonCompleteCor to know how many trophy shifts
    /// to play.
    /// </summary>
    int _totalTrophies;

    /// <summary>
    /// World x positions for card centres at the edges of _cardsRoot, which are the root corners
    /// inset by half a card width.
    /// </summary>
    float _cardAreaLeftSide;
    float _cardAreaRightSide;

    /// <summary>
    /// CanHide returns false while this is set, so the window cannot close in the middle of any
    /// stage's animation.
    /// </summary>
    bool _animating;
    /// <summary>
    /// Set by CardPackClicked; ShowCardAnimation polls it once per frame.
    /// </summary>
    bool _cardPackClicked;

    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        // Set before anything else, so the window cannot be hidden before the card animation has
        // started.
        _animating = true;

        var bgVfx = FCUtils.InstantiateAsChild(_bgVfx, _bgVfxRoot, false);
        // The background vfx uses order 101 and every explosion uses 102, so explosions draw above
        // the background.
        UITools.SetOrderInLayer(101, bgVfx.gameObject);

        _cardPanel.gameObject.SetActive(true);
        var cards = CardManagerModel.LastCardGrant;

        // Each granted card gets an instance at alpha 0, so nothing is visible until
        // ShowCardAnimation fades the cards in one by one.
        _cardsToShow = new List<CollectableCardPrefab>();
        for (int i = 0, count = cards.Count; i < count; i++)
        {
            var cardTransform = FCUtils.InstantiateAsChild(_cardPrefab.transform, _cardsRoot);
            var card = cardTransform.GetComponent<CollectableCardPrefab>();
            card.Set(cards[i], 0, true);
            card._canvasGroup.alpha = 0f;
            _cardsToShow.Add(card);
        }

        Vector3[] corners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 is the
        // left edge and index 2 is the right edge. For example, a root spanning world x 0 to 1000
        // with _cardWidth 200 gives a left side of 100 and a right side of 900.
        _cardsRoot.GetWorldCorners(corners);
        _cardAreaLeftSide = corners[1].x + _cardWidth/2f;
        _cardAreaRightSide = corners[2].x - _cardWidth/2f;

        _cardGetText.FadeColor(0f,0f);
        _buttonsCanvasGroup.alpha = 0f;
        _buttonsCanvasGroup.gameObject.SetActive(false);

        _congratsRoot.localScale = Vector3.zero;
        // The grant is cleared only after the instances are built, so each grant is shown once.
        CardManagerModel.ClearLastCardGrant();

        // When trophies are pending, the card showcase button is hidden because Continue leads on
        // to the trophy panel instead.
        if(CardManagerModel.LastTrophiesCompleted.Count > 0)
        {
            _hasTrophiesToShow = true;
            _cardShowCaseButton.SetActive(false);
        }
    }

    protected override void OnAfterShow()
    {
        if(_useCardPackButton)
        {
            var extraSpritesGO = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = extraSpritesGO.GetComponent<TrophyCardsExtraSprites>();
            // The pack sprite is assigned before the coroutine starts, so it is in place when the
            // pack scales in.
            _cardPack.sprite = _extraSprites._cardPackSprite;
        }

        StartCoroutine(ShowCardAnimation());
    }

    IEnumerator ShowCardAnimation()
    {
        // Grows the congrats root from the zero scale set in OnBeforeShow.
        yield return _congratsRoot.DOScale(1f, _congratsTextAnim).SetEase(Ease.InCirc).WaitForCompletion();

        if(_useCardPackButton)
        {
            _cardGetText.text = "You received a card pack!";
            _cardGetText.FadeColor(1f, 0.2f);
            _cardPack.gameObject.SetActive(true);

            var vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _cardsRoot);
            UITools.SetOrderInLayer(102, vfx.gameObject);

            // With From(), the pack tweens from scale 0 up to its current scale.
            yield return _cardPack.transform.DOScale(0, _congratsTextAnim).From().SetEase(Ease.InCirc).WaitForCompletion();

            _tapText.SetActive(true);

            // Blocks here until CardPackClicked sets the flag; the card reveal does not begin
            // before that.
            while(!_cardPackClicked)
            {
                yield return null;
            }

            _cardPack.DOFade(0f, 0.2f).OnComplete(()=>
            {
                _cardPack.gameObject.SetActive(false);
            });
            _cardGetText.FadeColor(0f, 0.2f);
            _tapText.SetActive(false);
        }
        else
        {
            // Without the pack step, the congrats text is simply held for _congratsTextHold.
            yield return new WaitForSeconds(_congratsTextHold);
        }
        

        // The first card is placed at the root's own x; each later card is placed one
        // currentSpacing to the right of the previous one.
        var newCardX = _cardsRoot.position.x;
        var currentSpacing = _cardSpacingX;
        Transform lastCard = null;
        var firstCard = _cardsToShow[0]._t;

        // Each card is moved into place, faded and scaled in with an explosion and a sound, then
        // held. After every card except the last, the row either slides or compresses to make room
        // for the next one.
        for(int i = 0, count = _cardsToShow.Count; i < count; i++)
        {
            _cardsToShow[i]._t.position = new Vector3(newCardX, _cardsToShow[i]._t.position.y);
            _cardsToShow[i]._canvasGroup.DOFade(1f, _cardShowTime);

            var vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _cardsRoot);
            vfx.localPosition = _cardsToShow[i]._t.localPosition;
            UITools.SetOrderInLayer(102, vfx.gameObject);

            AudioPlayer.instance.PlaySoundEffect(_cardRevealSound);

            yield return _cardsToShow[i]._t.DOScale(0, _cardShowTime).From().SetEase(Ease.InCirc).WaitForCompletion();

            yield return new WaitForSeconds(_cardHoldTime);

            if(i != count-1)
            {
                // While the first card is still at least half a spacing to the right of the left
                // edge, the whole root slides left by half a spacing, which keeps the row centred.
                // For example, with spacing 200, left edge 100 and first card at 500, the
                // difference is 400, which is at least 100, so the root moves 100 to the left.
                var leftSideDiff = Mathf.Abs(_cardAreaLeftSide - firstCard.position.x);
                if(leftSideDiff >= _cardSpacingX/2f)
                {
                    yield return _cardsRoot.DOMoveX(_cardsRoot.position.x - (_cardSpacingX/2f), _cardShiftTime).WaitForCompletion();
                }
                else 
                {
                    // If the first card is off the left side, reset it to the left side of the card area
                    if(leftSideDiff != 0)
                    {
                        firstCard.DOMoveX(_cardAreaLeftSide, _cardShiftTime);
                    }

                    // Adjust card spacing to fit the amount of cards we have
                    currentSpacing = CalculateCardSpacing(i);

                    // Card 0 is handled above; every other card j goes to left + spacing * j, and
                    // cards still left of the edge are skipped.
                    for(int j = 1; j <= i; j++)
                    {
                        if(_cardsToShow[j]._t.position.x < _cardAreaLeftSide)
                            continue;
                        
                        _cardsToShow[j]._t.DOMoveX(_cardAreaLeftSide + currentSpacing * j, _cardShiftTime);
                    }

                    // The redistribution tweens are not awaited individually, so this wait lets
                    // them finish before the next card is positioned.
                    yield return new WaitForSeconds(_cardShiftTime);
                }   

                lastCard = _cardsToShow[i]._t;
                // After a redistribution, card i sits at left + spacing * i, so the next card
                // lands at left + spacing * (i + 1), which is exactly _cardAreaRightSide.
                newCardX = lastCard.position.x + currentSpacing;
            }
        }

        // After the last card, the count text and then the buttons fade in; _animating is cleared
        // only when the buttons finish fading.
        _buttonsCanvasGroup.gameObject.SetActive(true);
        _cardGetText.text = $"You received {_cardsToShow.Count} new cards!";
        yield return _cardGetText.DOFade(1f, 0.2f).WaitForCompletion();
        _buttonsCanvasGroup.DOFade(1f, 0.2f).OnComplete(()=>
        {
            _animating = false;
        });
    }

    public void CardPackClicked()
    {
        // Ends the per-frame wait in ShowCardAnimation.
        _cardPackClicked = true;
    }

    /// <summary>
    /// Spacing that fits cardIndex+1 gaps inside the root width minus one card, in world units as
    /// the card positions are. For example, a root 1000 wide, cards 200 wide and cardIndex 3 give
    /// 800 / 4 = 200.
    /// </summary>
    float CalculateCardSpacing(int cardIndex)
    {
        var rootSpace = _cardAreaRightSide - _cardAreaLeftSide;
        // Dividing by cardIndex + 1 leaves room for one more card at the right edge, which is the
        // card that ShowCardAnimation places next.
        return rootSpace / (cardIndex + 1);
    }

    public void ShowCardWindow()
    {
        // The collectable card window and the gift box hide only run after this window has
        // actually hidden.
        AddOnHideCallback((v2) => 
        {
            UiManager.instance.ShowCollectableCardWindow();
            if(GiftBoxWindow.instance != null)
            {
                GiftBoxWindow.instance.TryHide(false);
            }
        });
        TryHide(false);
    }

    protected override bool CanHide()
    {
        // The season flag is cleared by ShowSeasonComplete, so after that only _animating holds
        // the window open until its reel ends.
        return !_animating && !_hasTrophiesToShow && !CardManagerModel._justCompletedSeason;
    }

    public void ContinueButton()
    {
        // Continue runs in three stages: one trophy per press while any remain, then the season
        // panel once, then closing the window.
        if(_hasTrophiesToShow)
        {
            _cardPanel.gameObject.SetActive(false);
            _trophyPanel.gameObject.SetActive(true);

            // The index is read first and then advanced, and the pending flag drops as soon as the
            // last trophy is taken.
            var newTrophy = CardManagerModel.LastTrophiesCompleted[_rewardedTrophyIndex];
            _rewardedTrophyIndex++;

            if(_rewardedTrophyIndex >= CardManagerModel.LastTrophiesCompleted.Count)
            {
                _hasTrophiesToShow = false;
            }

            ShowTrophyGet(newTrophy);

            // From the second trophy on, the animator gets the Reset trigger; the first trophy
            // plays without it.
            if(_rewardedTrophyIndex > 1)
            {
                _trophyAnimator.SetTrigger("Reset");
            }
            
            // Cleared by TrophyAnimationOver, which the trophy animation's end event calls through
            // TrophyAnimationEvents.
            _animating = true;
        }
        else if(CardManagerModel._justCompletedSeason)
        {
            _trophyPanel.SetActive(false);
            // The follower carries the trophy's count root, so it is hidden along with the trophy
            // panel.
            _follower.gameObject.SetActive(false);
            _seasonPanel.SetActive(true);
            ShowSeasonComplete();
        }
        else
        {
            TryHide(false);
        }
    }

    void ShowTrophyGet(Trophy trophy)
    {
        // Reuses the single trophy instance and moves its count display onto _follower. The reward
        // is added through Brain.instance._credits._view at once, while _prizeAmount is reset here
        // and only counts up later in DoPrizeAmountCountUp.
        AudioPlayer.instance.PlaySoundEffect(_trophyGetSound);

        if(_instantiatedTrophy == null)
        {
            if(_loadedTrophyPrefab == null)
            {
                var trophyPrefabGo = Resources.Load(GameSettings.instance._footprint.trophyCardTrophyPrefab) as GameObject;
                _loadedTrophyPrefab = trophyPrefabGo.transform;
            }

            var newTrophy = FCUtils.InstantiateAsChild(_loadedTrophyPrefab, _trophyRoot);
            _instantiatedTrophy = newTrophy.GetComponent<TrophyPrefab>();
        }

        _instantiatedTrophy.SetTrophy(trophy, true, CardManagerModel.GetTrophyProgress(trophy), false, false);
        // Reparents the count root under _follower, which then follows the trophy's
        // _countPosition.
        _instantiatedTrophy.PrepareCountRootAnimation(_follower);

        var boomTrophy = FCUtils.InstantiateAsChild(_explodeVfx.transform, _instantiatedTrophy.transform);
        UITools.SetOrderInLayer(102, boomTrophy.gameObject);

        if(_extraSprites == null)
        {
            var extraSpritesGO = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = extraSpritesGO.GetComponent<TrophyCardsExtraSprites>();
        }

        // A sprite is assigned here only when the image has none set already.
        if(_completeBackground.sprite == null)
        {
            _completeBackground.sprite = _extraSprites._completeSpriteBackground;
        }

        _trophyName.text = trophy._trophyName;
        _prizeAmount.Reset();
        _currentTrophyReward = trophy._completionReward;
        // The showcase button appears only on the last screen before closing, meaning no trophies
        // remain and no season panel follows.
        _trophyShowCaseButton.SetActive(!_hasTrophiesToShow && !CardManagerModel._justCompletedSeason);
        Brain.instance._credits._view.AddCredits(trophy._completionReward, false, false, CreditBalanceModel.Giver.SlotMachineWin);
    }

    public void DoPrizeAmountCountUp()
    {
        AudioPlayer.instance.PlaySoundEffect(_countUpSound);
        // Animates _prizeAmount from its reset value by _currentTrophyReward over
        // _creditsAnimTime.
        _prizeAmount.AddCredits(_currentTrophyReward, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, _creditsAnimTime);
    }

    public void ShowTrophyAnimations()
    {
        // Fades and scales in the count root prepared in ShowTrophyGet.
        _instantiatedTrophy.ShowCountRootAnimation();
    }

    public void TrophyAnimationOver()
    {
        _animating = false;
    }

    void ShowSeasonComplete()
    {

        var trophies = CardManagerModel.AllTrophies;
        var seasonTrophies = CardManagerModel.GetTrophiesForSeason();

        _totalTrophies = seasonTrophies.Count;

        for(int i = 0; i < _totalTrophies; i++)
        {
            if(_loadedTrophyPrefab == null)
            {
                var trophyPrefabGo = Resources.Load(GameSettings.instance._footprint.trophyCardTrophyPrefab) as GameObject;
                _loadedTrophyPrefab = trophyPrefabGo.transform;
            }

            var newTrophy = FCUtils.InstantiateAsChild(_loadedTrophyPrefab, _trophiesRoot);
            var trophyPrefab = newTrophy.GetComponent<TrophyPrefab>();

            var trophy = trophies[seasonTrophies[i]];

            trophyPrefab.SetTrophy(trophy, true, trophy._requiredCards.Count, false, true);
        }

        if(_extraSprites == null)
        {
            var extraSpritesGO = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = extraSpritesGO.GetComponent<TrophyCardsExtraSprites>();
        }

        if(_logoImage.sprite == null)
        {
            _logoImage.sprite = _extraSprites._trophyCardLogo;
        }

        if(_lowerBackground.sprite == null)
        {
            _lowerBackground.sprite = _extraSprites._lowerBackgroundLayer;
        }

        // The season prize is credited before the reel plays; _megaPrizeAmount only animates the
        // display at the end.
        Brain.instance._credits._view.AddCredits(CardManagerModel.GetSeasonPrizeAmount(), false, false, CreditBalanceModel.Giver.SlotMachineWin);

        _congratsText.SetActive(false);
        _completeText.SetActive(true);
        _congratsRoot.localScale = Vector3.zero;
        // Clearing the flag sends any later Continue press to TryHide, and setting _animating
        // keeps the window open until the reel finishes.
        CardManagerModel._justCompletedSeason = false;
        _buttons.gameObject.SetActive(false);
        _animating = true;

        StartCoroutine(ShowSeasonCompleteCor());
    }

    IEnumerator ShowSeasonCompleteCor()
    {
        // Plays congrats, then logo, then checkmark, then the trophy reel, then the prize
        // count-up, and finally the buttons, each waiting on the previous step.
        yield return _congratsRoot.DOScale(1f, _congratsTextAnim).SetEase(Ease.InCirc).WaitForCompletion();

        yield return new WaitForSeconds(_congratsTextHold);

        var vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _seasonPanel.transform);
        UITools.SetOrderInLayer(102, vfx.gameObject);

        yield return _logoImage.DOFade(1f, _logoShowTime).WaitForCompletion();

        yield return new WaitForSeconds(_logoHoldTime);

        _checkmarkImage.transform.DOScale(2f, _checkMarkShowTime).From().SetEase(Ease.OutBack);

        yield return _checkmarkImage.DOFade(1f, _checkMarkShowTime).WaitForCompletion();

        yield return new WaitForSeconds(_checkMarkHoldTime);

        _logoImage.DOFade(0f, _logoShowTime);
        _checkmarkImage.DOFade(0f, _logoShowTime);

        // Brings the root to local x 0 to show the first trophy. Each later trophy shifts it by
        // _trophySpacing, and a final shift of twice the spacing moves the last one away. For
        // example, 3 trophies with spacing 300 go 0, 300, 600, then 1200.
        yield return _trophiesRoot.DOLocalMoveX(0f, _firstTrophyShowTime).WaitForCompletion(); 

        var particles = vfx.GetComponent<ParticleSystem>();
        // The same explosion instance is replayed for each trophy.
        particles.Play();

        yield return new WaitForSeconds(_trophyHoldTime);

        for(int i = 1; i < _totalTrophies; i++)
        {
            yield return _trophiesRoot.DOLocalMoveX(_trophiesRoot.localPosition.x + _trophySpacing, _trophyShiftTime).WaitForCompletion();
            particles.Play();
            yield return new WaitForSeconds(_trophyHoldTime);
        }

        yield return _trophiesRoot.DOLocalMoveX(_trophiesRoot.localPosition.x + (_trophySpacing * 2f), _lastTrophyHideTime).WaitForCompletion();

        _confettiVfx.SetActive(true);

        yield return _prizeRoot.DOFade(1f, _prizeShowTime).WaitForCompletion();
        AudioPlayer.instance.PlaySoundEffect(_countUpSound);
        _megaPrizeAmount.AddCredits(CardManagerModel.GetSeasonPrizeAmount(), false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, _countUpTime);

        // Waits out the count-up so the buttons and the _animating reset come after the counting
        // ends.
        yield return new WaitForSeconds(_countUpTime);

        _buttons.gameObject.SetActive(true);
        _buttons.DOFade(1f, 0.2f).OnComplete(()=>
        {
            _animating = false;
        });
    }

    void OnDestroy()
    {
        // Unloads assets when the window is destroyed.
        UiManager.instance.UnloadAssets(0.5f, true);
    }
}
