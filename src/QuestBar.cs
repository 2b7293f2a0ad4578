/*
 * Drives the on-screen quest progress bar. Start registers a quest-start callback with
 * QuestManager. Each started quest whose type isn't None then hooks update, end and bet-change
 * events, and OnQuestEnd unhooks the update, end and bet-change ones again. UpdateProgress tweens
 * the fill width between a minimum and a reference width, and plays the fill particles only when
 * the bar grows. OnBetAmountChange swaps the bar for a disabled overlay when the quest rejects the
 * bet, and slides a bonus-percent panel in or out. Bet up and down effects spawn only while that
 * panel is showing. The bar hides itself while a tournament runs and, in the scatter flow, when
 * the lobby is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZENLANIX;
using DG.Tweening;
using Random = UnityEngine.Random;

public class QuestBar : MonoBehaviour
{
	public GameObject _root;
    public RectTransform _normalBg;
    public RectTransform _progressBarFill;
    public RectTransform _progressBarFillSizeRef;
    public ParticleSystem _progressBarFillFX;
    public ParticleSystem _progressBarFillFXTip;
    public Transform _progressBarFillFxScale;
    public TextBoxProxy _description;
    public GameObject _disabledOverlay;
    public TextBoxProxy _disabledDescription;
    public TextBoxProxy _levelText;
    /// <summary>
    /// Width the fill keeps at zero progress; UpdateProgress maps progress onto the span from this
    /// value to _maxFill.
    /// </summary>
    public float _minFillWidth;
    public TextBoxProxy _debugText;

    [SerializeField]
    private Transform _levelCompletePrefab;

    [SerializeField]
	private Transform _betUpVfxPrefab;
    [SerializeField]
    private Transform _betUpVfxBigPrefab;
    [SerializeField]
	private Transform _betDownVfxPrefab;
    [SerializeField]
    private Transform _betDownVfxBigPrefab;

    public RectTransform _bonusPercentRoot;
    public TextBoxProxy _bonusPercentText;

    /// <summary>
    /// Full-progress width, read once in Start from the rect width of _progressBarFillSizeRef.
    /// </summary>
    private float _maxFill = 0f;
    private Quest _currentQuest;
	/// <summary>
	/// Anchored Y the bonus panel starts at, captured in Start; tweening back to it hides the panel
	/// and tweening to 0 shows it.
	/// </summary>
	private float _bonusSlideStartY;
	/// <summary>
	/// Last bonus level index seen from QuestManager; the bet effects compare against it to choose
	/// the big or the normal prefab.
	/// </summary>
	private int _previousBonusLevel;
	private bool _wasDisabled;

    /// <summary>
    /// Assigned in Start, so other scripts only find the bar through this after its Start has run.
    /// </summary>
    public static QuestBar instance;

    /// <summary>
    /// Most recent bet-up effect; it tests as null until the first one spawns, or after that object
    /// has been destroyed, which Unity's null check also reports.
    /// </summary>
    private Transform _betUpVfx;
    /// <summary>
    /// Whether the bonus panel is slid in; both bet effect methods do nothing while it is false.
    /// </summary>
    private bool _sliderShowing;

    public void PlayLevelCompleteFX()
    {
        // Clones the level-complete template as its sibling at the template's local position; the
        // sizeDelta copy below applies only when both objects are RectTransforms.
        var newLevelComplete = Instantiate(_levelCompletePrefab);
        newLevelComplete.gameObject.SetActive(true);
        newLevelComplete.SetParent(_levelCompletePrefab.parent, true);
        newLevelComplete.localPosition = _levelCompletePrefab.localPosition;

		var rtSource = _levelCompletePrefab as RectTransform;

		if (rtSource != null)
		{
			var rtTarget = newLevelComplete as RectTransform;

			if (rtTarget != null)
			{
				rtTarget.sizeDelta = rtSource.sizeDelta;
			}
		}
    }

	//When this object is disabled, we need to force a canvas update next time it is enabled
	//otherwise the widget layout will break
	void OnDisable()
	{
		_wasDisabled = true;
	}

	void OnEnable()
	{
		if (_wasDisabled)
		{
			Canvas.ForceUpdateCanvases();
		}
	}

    public void PlayBetUpFx()
	{
        // Effects appear only while the bonus panel shows and a quest of a real type is running.
        if (!_sliderShowing || _currentQuest == null || _currentQuest._type == Quest.Type.None)
        {
            return;
        }

        // Example: if the index rose from 1 to 2 since the last check, the big prefab is used; a
        // later bet raise that leaves it at 2 uses the normal one, because the index is stored
        // right after.
        Transform prefab = QuestManager.instance._bonusProgressLevelIndex > _previousBonusLevel ?
            _betUpVfxBigPrefab : _betUpVfxPrefab;
        _previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;
	    

		// Spawned at the template's world pose, then reparented under the template's parent
		// keeping that pose, and given the template's local scale.
		var vfx = Instantiate(prefab, prefab.position, prefab.rotation);
		vfx.gameObject.SetActive(true);
	    vfx.SetParent(prefab.parent, true);
        vfx.localScale = prefab.localScale;

        //If another VFX is already in progress, activate this vfx straight away,
        //otherwise wait a bit to avoid a potential odd layout glitch when first shown
	    if (_betUpVfx == null)
	    {
            var delayedActivate = vfx.GetComponent<DelayedActivation>();
            if (delayedActivate != null)
            {
                delayedActivate.Activate();
            }
	    }
	    _betUpVfx = vfx;
    }

	public void PlayBetDownFx()
	{
        if (!_sliderShowing || _currentQuest == null || _currentQuest._type == Quest.Type.None)
        {
            return;
        }

        // Mirrors the bet-up case: a drop of the index, say from 2 to 1, picks the big prefab.
        Transform prefab = QuestManager.instance._bonusProgressLevelIndex < _previousBonusLevel ?
            _betDownVfxBigPrefab : _betDownVfxPrefab;
        _previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;
        
        var vfx = Instantiate(prefab, prefab.position, prefab.rotation);
		vfx.gameObject.SetActive(true);
        vfx.SetParent(prefab.parent, true);
        vfx.localScale = prefab.localScale;
	}

	void Start()
	{
		instance = this;
		_maxFill = _progressBarFillSizeRef.rect.width;
		_bonusSlideStartY = _bonusPercentRoot.anchoredPosition.y;
		// Holds -1 until OnQuestStart copies the current index from QuestManager.
		_previousBonusLevel = -1;
		QuestManager.instance.AddStartCallback(OnQuestStart);
		OptionsScreenDebugButtons.AddAdminUiStatusCallback(SetAdminUiActive);
		TournamentDataManager.instance.TournamentStarted += OnTournamentStarted;
		TournamentDataManager.instance.TournamentEnded += OnTournamentEnded;
		// The bar stays hidden until a quest of a real type starts.
		_root.SetActive(false);
		// The lobby handler is attached only once Brain.FullyLoaded turns true, which
		// WaitForLoaded checks once per frame.
		StartCoroutine(WaitForLoaded());
	}

	void OnTournamentStarted(Tournament tournament)
	{
		gameObject.SetActive(false);
	}

	void OnTournamentEnded()
	{
		gameObject.SetActive(true);
	}

	IEnumerator WaitForLoaded()
	{
		while (!Brain.FullyLoaded)
		{
			yield return null;
		}
		UiManager.instance._onLobbyShow += OnLobbyShow;
	}

	void OnDestroy()
	{
		// These removals also run when no quest is active; removing a handler that was never added
		// leaves a C# event unchanged.
		QuestManager.instance.OnQuestStart -= OnQuestStart;
		QuestManager.instance.OnQuestUpdate -= UpdateProgress;
		QuestManager.instance.OnQuestEnd -= OnQuestEnd;
		SlotMachine.instance.OnBetAmountChange -= OnBetAmountChange;
		UiManager.instance._onLobbyShow -= OnLobbyShow;
		OptionsScreenDebugButtons.RemoveAdminUiStatusCallback(SetAdminUiActive);
		TournamentDataManager.instance.TournamentStarted -= OnTournamentStarted;
		TournamentDataManager.instance.TournamentEnded -= OnTournamentEnded;
	}

	void OnQuestEnd(Quest quest)
	{
		// With no current quest, OnBetAmountChange and SetAdminUiActive skip their quest work; the
		// bonus panel slides back offscreen.
		_currentQuest = null;
		QuestManager.instance.OnQuestUpdate -= UpdateProgress;
		QuestManager.instance.OnQuestEnd -= OnQuestEnd;
		SlotMachine.instance.OnBetAmountChange -= OnBetAmountChange;
		_bonusPercentRoot.DOAnchorPosY(_bonusSlideStartY, 0.5f);
	}

	void OnQuestStart(Quest quest)
	{
		// A quest of type None hides the bar and subscribes to nothing.
		if(quest._type == Quest.Type.None)
		{
			_root.SetActive(false);
			return;
		}

		// Shown inside the slot machine, and outside it only when the scatter flow isn't running.
		_root.SetActive(UiManager.instance.InSlotMachine || ! QuestManager.instance._scatterFlow);
		_currentQuest = quest;

        _disabledDescription.text = string.Format("Bet {0} or higher to continue", HelperMethods.ConvertToShortNumberNotation(_currentQuest.GetBetAmount(), true));
        _levelText.text = quest._level.ToString("N0");

		// Baseline for the bet effects, so the first one after a quest starts compares against the
		// current bonus level.
		_previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;

		QuestManager.instance.OnQuestUpdate += UpdateProgress;
		QuestManager.instance.OnQuestEnd += OnQuestEnd;
		SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;
		// The handlers are called once directly so the bar shows the current progress and bet
		// state at once, without waiting for an event.
		UpdateProgress(_currentQuest);
		OnBetAmountChange(SlotMachine.instance._model._currentBetAmount);

		if (!SlotMachine.instance.isActiveAndEnabled) // make the fill bar enabled state match the slot view
		{
			SetEnabled(true);
		}
	}

	void OnLobbyShow()
	{
		// In the scatter flow, showing the lobby hides the bar.
		if(QuestManager.instance._scatterFlow)
		{
			_root.SetActive(false);
		}
	}

    void SetAdminUiActive(bool active)
    {
        _debugText.gameObject.SetActive(active);
		if (_currentQuest != null)
		{
			_debugText.text = _currentQuest.GetDebugText();
		}
    }

	public void OpenOverviewWindow()
	{
		if(UiManager.instance.InSlotMachine)
		{
			// A spin that is running or ending gets SpinReels(true) before the overview opens.
			if(SlotMachine.instance.IsSpinningOrEndOfSpin)
            {
                SlotMachine.instance.SpinReels(true);
            }

            var quest = QuestManager.instance.GetCurrentQuest();
            // The overview opens only for a quest of a real type that isn't complete.
            if (quest._type != Quest.Type.None && !quest.IsComplete())
            {
                QuestManager.instance.ShowQuestOverview();
            }
		}
	}

	//Update the progress bar and its text in the middle
	void UpdateProgress(Quest quest)
	{
		
		// Example: percent 0.5, _minFillWidth 20 and _maxFill 220 give a target width of 20 + 0.5
		// × 200 = 120.
		var progressPercent = (float)quest.GetProgressPercent(true);
		
		var size = new Vector2(_minFillWidth + (progressPercent * (_maxFill - _minFillWidth)), _progressBarFill.sizeDelta.y);
		// Effects play only when the target width is larger than the current one and not
		// approximately equal, so shrinking or unchanged progress animates silently.
		var animateFX = !Mathf.Approximately(size.x, _progressBarFill.sizeDelta.x) && size.x > _progressBarFill.sizeDelta.x;
		
		// A 0.25 s InOutCubic tween; the effects start in OnStart and stop in OnComplete, and only
		// the body effect is null-checked.
		_progressBarFill.DOSizeDelta(size, 0.25f)
			.OnStart(() =>
		    {
                // The effect's x scale equals the progress fraction, so 0.5 spans half the width.
                _progressBarFillFxScale.localScale = new Vector3(progressPercent, 1f, 1f);
                if (animateFX)
				{
				    if (_progressBarFillFX != null)
				    {
				        _progressBarFillFX.Play();
				    }
					_progressBarFillFXTip.Play();
				}
			})
			.OnComplete(() =>
			{
				if (animateFX)
				{
				    if (_progressBarFillFX != null)
				    {
				        _progressBarFillFX.Stop();
				    }
					_progressBarFillFXTip.Stop();
				}
			})
			.SetEase(Ease.InOutCubic);

        // Inside the slot machine the quest supplies the text; elsewhere it is a two-decimal
        // percentage, such as 45.67% for 0.4567.
        _description.text = UiManager.instance.InSlotMachine ? quest.GetProgressText() : string.Format("{0:P2} Complete", quest.GetProgressPercent(false));

        if (!UiManager.instance.InSlotMachine)
		{
			//Reset the bonus text back to its offscreen position
			_bonusPercentRoot.DOAnchorPosY(_bonusSlideStartY, 0.5f);
		}

        if (OptionsScreenDebugButtons._showAdminUI)
        {
			_debugText.text = quest.GetDebugText();
        }
	}

	void OnBetAmountChange(double curBet)
	{
		if (_currentQuest != null)
		{
			// The bar is active only while the current quest accepts this bet.
			var enable = _currentQuest.IsValidBet(curBet);
			SetEnabled(enable);

			//Update the bonus text if the state is changing or if the bonus is changing
			if (UiManager.instance.InSlotMachine) // only update bonus text if in slot machine
			{
			    // The bonus comes as a multiplier: 1.25 gives 25, shown as "+25% Quest Progress!".
			    var bonusPercent = (QuestManager.instance.GetBonusPercent() - 1f) * 100f;
				// The panel slides in to Y 0 only for a valid bet with a positive bonus; otherwise
				// it goes back to the start Y.
				_sliderShowing = enable && bonusPercent > 0;
				_bonusPercentRoot.DOAnchorPosY(_sliderShowing ? 0 : _bonusSlideStartY, 0.5f);

				// The description is only rewritten for a valid bet, because SetEnabled hides it
				// otherwise.
				if (enable)
				{
                    _bonusPercentText.text = string.Format("+{0:N0}% Quest Progress!", bonusPercent);
					_description.text = _currentQuest.GetProgressText();
				}
            }
        }
    }

    void SetEnabled(bool enable)
    {
        // The description and normal background are always shown together, and the disabled
        // overlay is shown in the opposite state.
        _description.gameObject.SetActive(enable);
        _normalBg.gameObject.SetActive(enable);
        _disabledOverlay.SetActive(!enable);
    }

	//For testing
	[ContextMenu("Show Slider")]
	void ShowSlider()
	{
		// Uses _sliderShowing as it stands without changing it, then fills both texts with
		// placeholders.
		_bonusPercentRoot.DOAnchorPosY(_sliderShowing ? 0 : _bonusSlideStartY, 0.5f);
		_bonusPercentText.text = "test";
		_description.text = "test";
	}
}
