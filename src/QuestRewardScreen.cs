/*
 * Shows the rewards for a completed quest and then moves on to the next quest. Init stores the
 * quest and its chest (star) index, resets the chest and badge through InitCommon, and plays the
 * intro animator. Named events from that animator start the level panel animation, the sounds and
 * the prize reveal. ShowPrizesCor opens the chest, credits coins and gems, jumps each prize into a
 * generated slot, sends the tracking events and then waits for input. A chest click in that state
 * calls StartNewQuest, which either queues the overview screen or starts the next quest directly,
 * then allows the window to hide.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardScreen : WindowV2
{
    /// <summary>
    /// Controls what OnChestClicked does: clicks are ignored during the intro and while idle, go to
    /// TrySkip during the reveal, and continue only when the screen is waiting for input.
    /// </summary>
    private enum State
    {
        Idle,
        Animating,
        WaitingForInput,
        AnimatingIntro
    }

    /// <summary>
    /// Chooses which chest object at the star index is active, closed or collecting.
    /// </summary>
    private enum ChestState
    {
        Closed,
        Collecting
    }

    [SerializeField]
    private GameObject _questComplete;

    [SerializeField]
    private Transform _title;

    [SerializeField]
    private TextBoxProxy _titleText;

    [SerializeField]
    private Transform _description;

    [SerializeField]
    private TextBoxProxy _questDescription;

    [SerializeField]
    private Transform _prizeRoot;

    [SerializeField]
    private Transform _prizeStart;

    [SerializeField]
    private Transform _chestRoot;

    [SerializeField]
    private Transform _coinPrize;

    [SerializeField]
    private TextBoxProxy _coinText;

    [SerializeField]
    private Transform _gemPrize;

    [SerializeField]
    private TextBoxProxy _gemText;

    [SerializeField]
    private Transform _pinataPrize;

    [SerializeField]
    private TextBoxProxy _pinataText;

    [Header("Sounds")] [SerializeField] private FCSoundClip _meterMoveDownSound;
    [SerializeField] private FCSoundClip _questCompleteSound;
    [SerializeField] private FCSoundClip _chestOpenSound;
    [SerializeField] private FCSoundClip _prizePopSound;
    [SerializeField] private FCSoundClip _nextQuestSound;

    [SerializeField]
    private CanvasGroup _unlockTierRoot;

    [SerializeField] private TextBoxProxy _unlockTitle;
    [SerializeField] private QuestChestInfo.View _fromLevel;
    [SerializeField] private QuestChestInfo.View _toLevel;

    [Serializable]
    public class LevelPanel
    {
        public Transform _root;
        public Transform _level;
        public TextBoxProxy _levelText;
        public Transform _progressBar;
    }

    [SerializeField] private GameObject _tapToContinue;
    [SerializeField] private GenericAnimation _animator;
    [SerializeField] private GameObject _chestGlow;
    [SerializeField] private GameObject _levelCompleteVfx;
    [SerializeField] private LevelPanel _levelPanel;

    [Header("Chest Setup")]
    public GameObject[] _chestRoots;

    public GameObject[] _closedChests;

    public GameObject[] _collectingChests;

    public GameObject _prizeNotifRoot;
    public TextBoxProxy _prizeText;
    public float _offscreenX;
    /// <summary>
    /// Static flag that OnAfterHide clears; it is not set in this class.
    /// </summary>
    public static bool _blocking;

    /// <summary>
    /// _numPrizes is 3, or 2 when there are no pinata points; the badge shows _numPrizes minus
    /// _numOpened.
    /// </summary>
    private int _numPrizes;
    private int _numOpened;
    private int _starIndex;

    /// <summary>
    /// Fixed order of the reveal loop and of the _prizeRoots slots: coin 0, gem 1, pinata 2.
    /// </summary>
    private int _coinPrizeIndex;
    private int _gemPrizeIndex;
    private int _pinataPrizeIndex;

    /// <summary>
    /// Returned by CanHide; it stays false until StartNewQuest, so the window cannot hide before
    /// the rewards are done.
    /// </summary>
    private bool _canHide;

    private Quest _quest;

    /// <summary>
    /// Jump targets for the prizes, one slot per prize, built in CreatePrizeRoots.
    /// </summary>
    private List<Transform> _prizeRoots;
    private State _state;
    private bool _didSkip;

    public void Init(Quest quest)
    {
        _quest = quest;
        _questDescription.text = quest.GetInstructionsText();

        _starIndex = _quest._starIndex;

        FC.Debug.Log("QuestRewardScreen: completing quest: " + _quest);

        _coinPrizeIndex = 0;
        _gemPrizeIndex = 1;
        _pinataPrizeIndex = 2;

        // Must come after _starIndex is set, because InitCommon indexes the chest arrays with it.
        InitCommon(3);

        // AnimatingIntro makes chest clicks do nothing until the intro's "ShowPrize" event starts
        // the reveal.
        if (_animator != null)
        {
            _state = State.AnimatingIntro;
            _animator.OnEvent += AnimatorOnEvent;
            QuestBar.instance.PlayLevelCompleteFX();
            _animator.Play();
        }
    }

    private void InitCommon(int staticPrizes)
    {
        UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Textured, 0.2f, 1.7f);

        _numPrizes = staticPrizes;

        _coinPrize.gameObject.SetActive(false);
        _gemPrize.gameObject.SetActive(false);
        _pinataPrize.gameObject.SetActive(false);
        _unlockTierRoot.gameObject.SetActive(false);

        // UpdateBadge shows _numPrizes minus _numOpened, which is 3 when nothing has been opened
        // on a first Init.
        _chestRoots[_starIndex].SetActive(true);

        SetChest(ChestState.Closed);

        UpdateBadge();

        _canHide = false;
        // StartNewQuest removes this low-pass music effect.
        AudioPlayer.instance.FadeMusicWithLowPassFiler();
    }

    /// <summary>
    /// Event names that are not listed are ignored; "ShowPrize" starts the reveal with no delay.
    /// </summary>
    private void AnimatorOnEvent(string eventName)
    {
        switch (eventName)
        {
            case "LevelBar":
                StartCoroutine(AnimateLevelPanel());
                break;
            case "ShowPrize":
                ShowPrizes(0f);
                break;
            case "MoveDown":
                AudioPlayer.instance.PlaySoundEffect(_meterMoveDownSound);
                break;
            case "QuestComplete":
                AudioPlayer.instance.PlaySoundEffect(_questCompleteSound);
                break;
        }
    }

    protected override bool CanHide()
    {
        return _canHide;
    }

    /// <summary>
    /// The black layer is removed after a 0.25 s delay.
    /// </summary>
    protected override void OnAfterHide()
    {
        _blocking = false;

        HelperMethods.CallAfterDelay(() => { UiManager.instance.RemoveBlackLayer(0.4f); }, 0.25f);
    }

    /// <summary>
    /// The result depends only on _state; during the reveal, the TrySkip result is stored in
    /// _didSkip.
    /// </summary>
    public void OnChestClicked(Button button)
    {
        switch (_state)
        {
            case State.AnimatingIntro:
                break;
            case State.Animating:
                _didSkip = TrySkip();
                break;
            case State.Idle:
                //nothing
                break;
            case State.WaitingForInput:
                StartNewQuest();
                break;
        }
    }

    private void ShowPrizes(float delay)
    {
        StartCoroutine(ShowPrizesCor(delay));
    }

	private IEnumerator ShowPrizesCor(float delay)
	{
		// The state is set first so that clicks during the reveal go to TrySkip; after the delay,
		// the button block is swapped for one named for prize opening.
		_state = State.Animating;
		AddButtonBlock("Quest Reward Setup");

		yield return new WaitForSeconds(delay);

		HideTitles();

		RemoveButtonBlock("Setup Complete");
		AddButtonBlock("Opening Prize");

		// With no pinata points there is one prize fewer, and the prize row narrows by 270; this
		// runs before CreatePrizeRoots so that only 2 slots are built.
		int pinataPoints = QuestManager.instance.GetChestInfo(_starIndex)._pinataPoints;
		if (pinataPoints <= 0)
		{
			_numPrizes--;
			_prizeRoot.GetComponent<RectTransform>().sizeDelta -= new Vector2(270f, 0f);
		}

		CreatePrizeRoots();
		SetChest(ChestState.Collecting);

		yield return new WaitForSeconds(0.5f);

		AudioPlayer.instance.PlaySoundEffect(_chestOpenSound);

		double coinSource = 0;
		double gemSource = 0;

		// _numOpened is set before each tween, and the tween's OnStart refreshes the badge: on the
		// coin, 3 - 1 shows "2". Coins go to the total credits balance and gems to the gem
		// balance.
		for (int i = 0; i < _numPrizes; i++)
		{
			_numOpened = i + 1;

			Transform prizeT = null;

			if (i == _coinPrizeIndex)
			{
				coinSource = _quest.GetCoinWinnings();
				_coinText.text = coinSource.ToString("N0");
				_coinPrize.gameObject.SetActive(true);
				CreditBalance.instanceTotalCredits.AddCredits(coinSource, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty);
				prizeT = _coinPrize;
			}
			else if (i == _gemPrizeIndex)
			{
				gemSource = QuestManager.instance.GetChestInfo(_starIndex)._gemReward;
				_gemText.text = gemSource.ToString("N0");
				_gemPrize.gameObject.SetActive(true);
				CreditBalance.instanceGems.AddCredits(gemSource, false, false,
					CreditBalanceModel.Giver.SlotMachineWin, string.Empty);
				prizeT = _gemPrize;
			}
			else if (i == _pinataPrizeIndex)
			{
				// At star index 0 the pinata is skipped even when it has points, so its slot stays
				// empty; if it is the last prize, the completion wait is skipped as well.
				bool showPinata = _quest._starIndex > 0;
				if (showPinata)
				{
					_pinataText.text = pinataPoints.ToString("N0");
					_pinataPrize.gameObject.SetActive(true);
					prizeT = _pinataPrize;
				}
				else
				{
					continue;
				}
			}

			// Each prize starts at _prizeStart and jumps 50 units high to its slot over 0.5 s,
			// then pulses to 1.1 twice through a yoyo loop.
			prizeT.position = _prizeStart.transform.position;

			Sequence tween = prizeT.DOJump(_prizeRoots[i].position, 50f, 1, 0.5f)
				.OnStart(UpdateBadge)
				.OnComplete(() => prizeT.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo));

			AudioPlayer.instance.PlaySoundEffect(_prizePopSound);

			// Only the last prize's tween is awaited in full; the earlier ones are spaced 0.2 s
			// apart, so their jumps overlap.
			if (i == _numPrizes - 1)
			{
				yield return tween.WaitForCompletion();
			}
			else
			{
				yield return new WaitForSeconds(0.2f);
			}
		}

		// The same amounts, cast to ulong, go to the internal tracking event and, formatted with
		// N0, to the AppsFlyer event.
		TrackingEvent evt = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.level_up)
		{
			level = _quest._level,
			coin_source = (ulong) coinSource,
			gem_source = (ulong) gemSource,
			sub3 = _quest.GetDifficultyText(),
            sub4 = _quest._type.ToString(),
            sub5 = _quest._displayName
        };
		TrackingEngine.UploadEvent(evt);

        var appsFlyerEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_level_achieved");
        appsFlyerEvent.Add("level", evt.level.ToString());
        appsFlyerEvent.Add("coins", evt.coin_source.ToString("N0"));
        appsFlyerEvent.Add("gems", evt.gem_source.ToString("N0"));
        appsFlyerEvent.Add("quest_difficulty", evt.sub3);
        appsFlyerEvent.Add("machine", evt.machine);
        appsFlyerEvent.Add("quest_type", evt.sub4);
        appsFlyerEvent.Add("quest_name", evt.sub5);
        appsFlyerEvent.Send();

        // After unblocking the buttons, the prompt appears and the lobby map refreshes if it
        // exists; WaitingForInput is set last, so a click only continues once all of this is done.
        _didSkip = false;

		RemoveButtonBlock("Opening Prize");
		_tapToContinue.SetActive(true);

		if (UILobbyMap.instance != null)
		{
			UILobbyMap.instance.UpdatePosition();
		}

		_state = State.WaitingForInput;
	}

	/// <summary>
	/// Returns false, so a click during the reveal does not change it.
	/// </summary>
	private bool TrySkip()
    {
        return false;
    }
    /// <summary>
    /// The Closed case does not turn the chest glow off; only Collecting changes it.
    /// </summary>
    private void SetChest(ChestState chestState)
    {
        switch (chestState)
        {
            case ChestState.Closed:
                _collectingChests[_starIndex].SetActive(false);
                _closedChests[_starIndex].SetActive(true);

                break;
            case ChestState.Collecting:
                _collectingChests[_starIndex].SetActive(true);
                _closedChests[_starIndex].SetActive(false);

                _chestGlow.SetActive(true);

                break;
        }
    }

    /// <summary>
    /// With 3 prizes and 1 opened the badge reads "2"; at zero or below it shrinks to nothing
    /// vertically over 0.3 s.
    /// </summary>
    private void UpdateBadge()
    {
        int remaining = _numPrizes - _numOpened;
        _prizeText.text = remaining.ToString();

        if (remaining <= 0)
        {
            _prizeNotifRoot.transform.DOScaleY(0, 0.3f);
        }
    }

    /// <summary>
    /// Hides only the unlock tier panel.
    /// </summary>
    public void HideUnlockPopup(bool changeLevel)
    {
        _unlockTierRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the panel to a fixed world position while it scales up from 0.3 (OutBack). After a 0.5
    /// s pause, the bar and the level slide to x 503 and the bar shrinks to zero width, then the
    /// level-complete effect turns on.
    /// </summary>
    private IEnumerator AnimateLevelPanel()
    {
        _levelPanel._levelText.text = _quest._level.ToString();
        _levelPanel._root.SafeSetStatus(true);

        _levelPanel._root.DOMove(new Vector3(512f, 362f, 0f), 0.6f)
            .SetEase(Ease.InQuad);

        var tween = _levelPanel._root.DOScale(0.3f, 0.6f)
            .From()
            .SetEase(Ease.OutBack);

        yield return tween.WaitForCompletion();

        yield return new WaitForSeconds(0.5f);
        _levelPanel._progressBar.DOMoveX(503f, 0.3f);
        _levelPanel._level.DOMoveX(503f, 0.3f);

        AudioPlayer.instance.PlaySoundEffect(_questCompleteSound);

        var scaleTween = _levelPanel._progressBar.DOScaleX(0f, 0.3f)
            .SetEase(Ease.Linear);

        yield return scaleTween.WaitForCompletion();

        _levelCompleteVfx.SetActive(true);
    }

    /// <summary>
    /// In scatter flow the next-quest lookup is skipped and the window just closes; otherwise the
    /// next quest is looked up by the current theme and the completed quest's level.
    /// </summary>
    public void StartNewQuest()
    {
        if (!QuestManager.instance._scatterFlow)
        {
            if (_quest != null)
            {
                var questMan = QuestManager.instance;
                string themeId = SlotMachine.instance._themeId;
                int level = _quest._level;
                bool overviewShown = false;

                var nextQuest = questMan.GetQuest(themeId, level);
                FC.Debug.Log("QuestRewardScreen - next quest: " + ((nextQuest._type != Quest.Type.None)
                    ? nextQuest.ToString()
                    : "None"));

                // For quests other than None and FreeMaxBet, the overview may be queued with
                // Init(..., true), and that window starts the quest in its OnAfterHide. In every
                // other case the quest is started here directly.
                if (nextQuest._type != Quest.Type.None && nextQuest._type != Quest.Type.FreeMaxBet)
                {
                    AudioPlayer.instance.PlaySoundEffect(_nextQuestSound);
                    var footprint = GameSettings.instance._footprint;

                    _questComplete.gameObject.SetActive(false);
                    if (questMan.ShouldShowOverviewScreen(nextQuest))
                    {
                        overviewShown = true;
                        WindowManager.instance.TryShowWindow(footprint.questOverviewScreen,
                            w =>
                            {
                                var overview = w as QuestOverviewScreen;
                                overview.Init(nextQuest, true);
                            }, BusyBehaviour.Queue);
                    }
                }

                if (!overviewShown)
                {
                    QuestManager.instance.StartNewQuest(nextQuest);
                }
            }
        }

		// _canHide must be true before TryHide, because CanHide returns it.
		_transitionOut = TransitionType.none;
        _canHide = true;
        AudioPlayer.instance.RemoveMusicLowPassFilter();
        TryHide(true);
    }

	/// <summary>
	/// Builds _numPrizes empty RectTransform children under _prizeRoot, named prize0, prize1 and so
	/// on, parented with worldPositionStays false.
	/// </summary>
	private void CreatePrizeRoots()
	{
		_prizeRoots = new List<Transform>();

		for (int i = 0; i < _numPrizes; i++)
		{
			GameObject go = new GameObject("prize" + i, typeof(RectTransform));
			go.transform.SetParent(_prizeRoot, false);
			_prizeRoots.Add(go.transform);
		}
	}

	/// <summary>
	/// The title and description shrink to nothing vertically over 0.15 s as the reveal begins.
	/// </summary>
	private void HideTitles()
	{
		_title.DOScaleY(0f, 0.15f);
		_description.DOScaleY(0f, 0.15f);
	}
}
