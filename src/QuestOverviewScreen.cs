/*
 * Presents the next quest before it starts, either as an animated level-up transition or as a
 * direct view without the animation. Init caches the singletons, fills the row of level numbers
 * and starts the SetupForVariant coroutine. It then either plays the animator or skips it and
 * calls AnimStarted itself. The coroutine fills in the text at once but enables the
 * single-difficulty or multi-difficulty panels only after AnimStarted sets its flag. OnCloseClick
 * ends in TryHide, and OnAfterHide then starts the stored quest through QuestManager and brings
 * the slot machine UI back.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestOverviewScreen : WindowV2, IRequireQuestManager, IRequireSlotMachine, IRequireUiManager
{
    /// <summary>
    /// Pairs one element of the level row with its number label, so the whole element can be hidden
    /// through its root.
    /// </summary>
    [Serializable] public class LevelButton
    {
        public Transform _root;
        public TextBoxProxy _level;
    }

    [SerializeField] private GenericAnimation _animator;

    [SerializeField] private CanvasGroup _levelsAlpha;

    /// <summary>
    /// The four elements around the current level; for level 5 they read 3, 4, 5 and 6.
    /// </summary>
    [SerializeField] private LevelButton _prevPrevLevel;
    [SerializeField] private LevelButton _prevLevel;
    [SerializeField] private LevelButton _currLevel;
    [SerializeField] private LevelButton _nextLevel;

    [SerializeField] private QuestSelect _questSelect;
    [SerializeField] private QuestSelectBets _questSelectBets;

    [SerializeField] private GameObject _confirmPopupRoot;
    [SerializeField] private TextBoxProxy _confirmPopupText;

    [SerializeField] private TextBoxProxy _questDescription;

    [SerializeField] private GameObject _singleInfo;
    [SerializeField] private GameObject _multiRowChests;
    [SerializeField] private GameObject _multiRowBonusPercent;
    [SerializeField] private TextBoxProxy _questDescriptionMultiRow;

    [Header("Single Difficulty")]
    [SerializeField] private TextBoxProxy _title;
    [SerializeField] private TextBoxProxy _questDescription2;
    [SerializeField] private TextBoxProxy _minBet;
    [SerializeField] private GameObject _dividerImage;
    [SerializeField] private GameObject _betButtons;
    [SerializeField] private GameObject _overlayButton;
    [SerializeField] private Image _symbolImage;
    [SerializeField] private GameObject _freeMaxBetImage;
    
    /// <summary>
    /// Quest passed to Init; OnAfterHide starts it once the window has hidden.
    /// </summary>
    private Quest _nextQuest;
    /// <summary>
    /// True when opened on level-up; KeepBetButton clears it so that closing skips the fly-out
    /// tween.
    /// </summary>
    private bool _animated;
    
    public SlotMachine _slotMachine { get; set; }

    public QuestManager _questManager { get; set; }

    public UiManager _uiManager { get; set; }

    private Action _onPopupConfirm;
    /// <summary>
    /// Makes OnCloseClick run its close sequence only once, even if clicked repeatedly.
    /// </summary>
    private bool _closing;
    /// <summary>
    /// Set only on the round5Ian single-difficulty path; OnCloseClick uses it to choose which
    /// description text to animate.
    /// </summary>
    private bool _multiRow;

    public void Init(Quest quest, bool onLevelUp)
    {
        _slotMachine = SlotMachine.instance;
        _questManager = QuestManager.instance;
        _uiManager = UiManager.instance;
        
        _animator._animator.SetBool("SingleDifficulty", _questManager._singleDifficulty);
        _animated = onLevelUp;
        _nextQuest = quest;
        _currLevel._level.text = quest._level.ToString("N0");

        // Level 1 has no earlier levels and level 2 has only one, so those roots are hidden; their
        // labels are still written below, as 0 or -1, but stay invisible.
        if (quest._level == 1)
        {
            _prevLevel._root.SafeSetStatus(false);
            _prevPrevLevel._root.SafeSetStatus(false);
        }
            
        if (quest._level == 2)
        {
            _prevPrevLevel._root.SafeSetStatus(false);
        }

        _nextLevel._level.text = (quest._level + 1).ToString("N0");
        _prevLevel._level.text = (quest._level - 1).ToString("N0");
        _prevPrevLevel._level.text = (quest._level - 2).ToString("N0");

        // Started before either branch so content is filled right away; the coroutine itself waits
        // for _animStarted before switching panels on.
        StartCoroutine(SetupForVariant(onLevelUp));

        if (_animated)
        {
            _animator.Play();
            UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Textured);
        }
        else
        {
            // Without level-up, the animator jumps ahead through the "Skip" trigger, only the
            // current level stays visible, and AnimStarted is called here so the coroutine's wait
            // ends without needing an animation event.
            _animator._animator.enabled = true;
            _nextLevel._root.SafeSetStatus(false);
            _prevLevel._root.SafeSetStatus(false);
            _prevPrevLevel._root.SafeSetStatus(false);
            UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Textured, 0.2f, 0f);
            _animator._animator.SetTrigger("Skip");
            AnimStarted();
            _rootCg.DOFade(1f, 0.3f);

            if (_questManager._singleDifficulty)
            {
                _title.text = "CURRENT QUEST";
                _title.Size = 72f;
            }
        }
    }

    /// <summary>
    /// Set only by AnimStarted, whether called from Init or from QuestOverviewScreenAnimHelper; it
    /// is never reset in this class.
    /// </summary>
    private bool _animStarted = false;
    public void AnimStarted()
    {
        _animStarted = true;
    }

    private IEnumerator SetupForVariant(bool onLevelUp)
    {
        // All three panels start hidden, and only the set chosen below is enabled after the wait.
        _singleInfo.SetActive(false);
        _multiRowBonusPercent.SetActive(false);
        _multiRowChests.SetActive(false);

        if (_questManager._singleDifficulty)
        {
            _questDescription2.text = _nextQuest.GetInstructionsText();

            if (_questManager._scatterFlow)
            {
                _minBet.gameObject.SetActive(false);
                _dividerImage.SetActive(false);
            }
            else
            {
                _minBet.text = $"Requires bets of {HelperMethods.ConvertToShortNumberNotation(_nextQuest.GetMinBet())} or higher";
            }

            // Picks which buttons to show: with a bet of 500 and a minimum of 1000, underBet is
            // true, so the bet buttons show and the overlay button is hidden.
            var underBet = SlotMachine.instance._model._currentBetAmount < _nextQuest.GetMinBet();
            
            _betButtons.SetActive(underBet);
            _overlayButton.SetActive(!underBet);

            // Set Symbol
            var symbolSprite = _nextQuest.GetSymbolSprite();
            // The symbol image changes only when the quest supplies a sprite.
            if (symbolSprite != null)
            {
                _symbolImage.sprite = symbolSprite;
                _symbolImage.gameObject.SetActive(true);
            }
            
            if (_nextQuest._type == Quest.Type.FreeMaxBet)
            {
                _freeMaxBetImage.SetActive(true);
            }

            // Multi-row applies when the quest type is MaxBet, or when a bonus percent applies,
            // more than one bonus level is available and bonus progress is still 0. It overwrites
            // the animator's SingleDifficulty flag that Init set.
            if (_questManager._round5Ian)
            {
                _questSelectBets.Init(_nextQuest, this);

                _multiRow =
                    _nextQuest._type == Quest.Type.MaxBet ||
                    (_nextQuest.ShouldApplyBonusPercent() &&
                     _questManager.NumBonusLevelsAvailable(_nextQuest) > 1 &&
                     _questManager.GetBonusProgressLevelForQuest(_nextQuest) == 0);
                
                _animator._animator.SetBool("SingleDifficulty", !_multiRow);
                if (!_multiRow)
                {
                    _questDescription2.text = _nextQuest.GetInstructionsText();
                }
            }
            
            while (!_animStarted) yield return 1;
                
            // Runs only after AnimStarted. Without the round5Ian path, _multiRow keeps its earlier
            // value, which starts as false, so the single-info panel shows.
            _singleInfo.SetActive(!_multiRow);
            _multiRowBonusPercent.SetActive(_multiRow);
        }
        else // Multi Difficulty
        {
            while (!_animStarted) yield return 1;
            
            // QuestSelect receives this screen as its owner, after the animation has started.
            _multiRowChests.SetActive(true);
            _questSelect.Init(_nextQuest, this);
        }
    }

    /// <summary>
    /// Raises the bet to the quest's minimum and closes; _animated is left unchanged, so a level-up
    /// close still plays the fly-out.
    /// </summary>
    public void IncreaseBetButton()
    {
        _slotMachine.SetBetIndexByAmount(_nextQuest.GetMinBet());
        OnCloseClick();
    }

    /// <summary>
    /// Leaves the bet unchanged and turns off the fly-out, so the window hides straight away.
    /// </summary>
    public void KeepBetButton()
    {
        _animated = false;
        OnCloseClick();
    }

    /// <summary>
    /// Holds one pending callback; calling this again before HideConfirmPopup replaces the earlier
    /// one.
    /// </summary>
    public void ShowConfirmPopup(Action onConfirm)
    {
        _onPopupConfirm = onConfirm;
        _confirmPopupText.text = $"You are playing on {_nextQuest.GetDifficultyText()}.\nChanging difficulty resets current progress!";
        _confirmPopupRoot.SetActive(true);
    }

    public void HideConfirmPopup(bool confirm)
    {
        _confirmPopupRoot.SetActive(false);
        // The callback runs only on confirm and is then cleared, so it runs at most once;
        // cancelling leaves it stored until ShowConfirmPopup replaces it.
        if (confirm && _onPopupConfirm != null)
        {
            _onPopupConfirm();
            _onPopupConfirm = null;
        }
    }

    /// <summary>
    /// Hides the slot machine UI while the window is shown; OnAfterHide fades it back in over 0.5
    /// s.
    /// </summary>
    protected override void OnBeforeShow()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine._uiManagerSlotMachine.SetUIAlpha(0);
    }

    /// <summary>
    /// The quest starts here, after the window has hidden, rather than in the button handlers.
    /// </summary>
    protected override void OnAfterHide()
    {
        UiManager.instance.RemoveBlackLayer(0.4f);
        _questManager.StartNewQuest(_nextQuest);

        _slotMachine._uiManagerSlotMachine.SetUIAlpha(1, 0.5f);
    }

    public void OnCloseClick()
    {
        if (_closing)
        {
            return;
        }
        
        _closing = true;
        
        // Animated close: the description shrinks to 0.5 (InQuint) while moving to the quest bar
        // over 0.5 s, then pulses to 0.7 and back to 0.5. Only after that do TryHide and the bar's
        // level-complete effect run.
        if (_animated)
        {
            _closing = true;
            
            TweenCallback onComplete = () =>
            {
                TryHide(false);
                QuestBar.instance.PlayLevelCompleteFX();
            };

            var target = QuestBar.instance._description.transform.position + new Vector3(0f, 0f, 0);

            // Single difficulty uses the multi-row or the single description, matching the panel
            // enabled in SetupForVariant; multi difficulty uses _questDescription.
            var description = QuestManager.instance._singleDifficulty ? _multiRow ? _questDescriptionMultiRow : _questDescription2 : _questDescription;
            
            DOTween.Sequence()
                .Append(description.transform.DOMove(target, 0.5f))
                .Insert(0, description.transform.DOScale(0.5f, 0.5f).SetEase(Ease.InQuint))
                .Append(description.transform.DOScale(0.7f, 0.2f))
                .Append(description.transform.DOScale(0.5f, 0.1f))
                .OnComplete(onComplete);
        }
        else
        {
            TryHide(false);
        }
    }
}
