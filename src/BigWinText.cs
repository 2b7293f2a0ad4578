using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The big win banner: picks the win tier from the payout and counts it up. Loaded once at startup
/// (the footprint's bigTexts) and found through Core. The banner itself is the skin of the theme
/// being played (_customBigWinSkin), which may also have free spins banners; a tap skips the
/// count-up, a tap after it closes the banner.
/// </summary>
public class BigWinText : MonoBehaviour
{
    /// <summary>
    /// The tiers, in rising order; the big win sounds are indexed by them.
    /// </summary>
    public enum BigWinType
    {
        None,
        BigWin,
        MegaWin,
        EpicWin,
    }

    /// <summary>
    /// A skin's banner: its messages, the texts it shows them in and its animation.
    /// </summary>
    [Serializable]
    public class CustomBigWin
    {
        /// <summary>
        /// What the banner says for a tier, from which multiple of the bet (when the skin sets its
        /// own tiers) and the title animation it plays.
        /// </summary>
        [Serializable]
        public class Message
        {
            public BigWinType _type;
            public string _title;
            public string _titleAnim;
            public float _minRatio;
        }

        /// <summary>
        /// One per tier, in rising order.
        /// </summary>
        public Message[] _messages = new Message[0];
        public Message _fiveOfAKind;

        /// <summary>
        /// With its own tiers, the skin's messages' _minRatio set where each tier starts.
        /// </summary>
        public bool _useOwnRatios;

        public Transform _banner;
        public BigWinAnimator _animator;
        public BigWinTextTitle _title;
        public TextBoxProxy _titleText;
        public CreditBalance _countUp;

        /// <summary>
        /// Seconds the banner stays once the count-up is done, and its Out animation's time.
        /// </summary>
        public float _holdTime = 2f;
        public float _outTime = 0.5f;
    }

    public event Func<bool> ShouldPlayBigWinSound;
    public event Action OnStopScoreAnimation;
    public event Action OnUserClicked;
    public event Action OnHide;

    public BigWinTextSkin _customBigWinSkin;

    /// <summary>
    /// A full-screen button, active while a banner is up.
    /// </summary>
    [SerializeField] private Button _tapArea;

    /// <summary>
    /// True from the banner's start until it has gone; the spin's end waits on it.
    /// </summary>
    [HideInInspector] public bool _isBlockingFlow;

    /// <summary>
    /// The player tapped to skip the count-up.
    /// </summary>
    [HideInInspector] public bool _interrupted;

    /// <summary>
    /// The banner up: the skin's big win one or one of its free spins banners.
    /// </summary>
    private CustomBigWin _shown;
    private bool _countUpDone;
    private bool _closeClicked;
    private float _soundLength;
    private bool _soundPlaying;

    void Awake()
    {
        Core.Register(this);
        _tapArea.onClick.AddListener(UserClicked);
        _tapArea.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Core.Unregister(this);
    }

    /// <summary>
    /// The tier for a win of the given multiple of the bet: the highest whose start it reaches, from
    /// the skin's own tiers when checkCustom and the skin has them, else from the animation settings.
    /// </summary>
    public static BigWinType GetBigWinType(float winRatio, bool checkCustom = true)
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        if (checkCustom && bigWin != null && bigWin._customBigWinSkin != null && bigWin._customBigWinSkin._customBigWin._useOwnRatios)
        {
            BigWinType type = BigWinType.None;
            foreach (CustomBigWin.Message message in bigWin._customBigWinSkin._customBigWin._messages)
            {
                if (winRatio >= message._minRatio && message._type > type)
                {
                    type = message._type;
                }
            }
            return type;
        }

        float[] ratios = GameSettings.instance._animationSettings._bigWinRatios;
        int tier = 0;
        while (tier < ratios.Length && tier < (int)BigWinType.EpicWin && winRatio >= ratios[tier])
        {
            tier++;
        }
        return (BigWinType)tier;
    }

    /// <summary>
    /// Shows the spin's win on the banner of its tier (at least a big win: the machine called it
    /// one), counting up to the payout.
    /// </summary>
    public void ShowBigWin(SpinResultSummary summary)
    {
        double bet = SlotMachine.instance._model._lastBetAmount;
        BigWinType type = GetBigWinType((float)(summary._totalPayout / bet));
        if (type == BigWinType.None)
        {
            type = BigWinType.BigWin;
        }

        CustomBigWin custom = _customBigWinSkin._customBigWin;
        CustomBigWin.Message message = null;
        foreach (CustomBigWin.Message m in custom._messages)
        {
            // The tier's own message, else the highest below it.
            if (m._type <= type && (message == null || m._type > message._type))
            {
                message = m;
            }
        }
        Show(custom, message ?? custom._messages[0], type, summary._totalPayout, true);
    }

    /// <summary>
    /// Shows the five of a kind banner of the skin, counting up to the payout.
    /// </summary>
    public void Show5InARow(SpinResultSummary summary)
    {
        Show(_customBigWinSkin._customBigWin, _customBigWinSkin._customBigWin._fiveOfAKind, BigWinType.None, summary._totalPayout, false);
    }

    /// <summary>
    /// The skin's free spins banner, null when it has none: the summary, or the intro.
    /// </summary>
    public CustomBigWin GetFreeSpinsBanner(bool summary)
    {
        CustomBigWin custom = _customBigWinSkin == null ? null : summary ? _customBigWinSkin._freeSpinsSummary : _customBigWinSkin._freeSpinsIntro;
        return custom != null && custom._banner != null ? custom : null;
    }

    /// <summary>
    /// Shows a free spins banner with its first message, counting up the amount (what the free
    /// spins won, for the summary) when its animator animates a score, until it has gone.
    /// </summary>
    public IEnumerator ShowFreeSpins(CustomBigWin custom, double amount)
    {
        Show(custom, custom._messages[0], GetBigWinType((float)(amount / SlotMachine.instance._model._lastBetAmount)), amount, false);
        while (_isBlockingFlow)
        {
            yield return null;
        }
    }

    void Show(CustomBigWin custom, CustomBigWin.Message message, BigWinType type, double amount, bool bigWinSound)
    {
        FC.Debug.Log("BigWinText.Show: " + message._title + " (" + type + "), " + amount);
        _shown = custom;
        _isBlockingFlow = true;
        _interrupted = false;
        _countUpDone = false;
        _closeClicked = false;
        _soundLength = 0f;
        _soundPlaying = false;

        if (bigWinSound && PlayOwnSound())
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bigWinSound, 0f, 1f,
                source => NotifyBigWinSoundStarted(source.clip.length), source => NotifyBigWinSoundFinished());
        }

        StartCoroutine(ShowCor(custom, message, type, amount));
    }

    /// <summary>
    /// The banner plays its own big win sound unless a listener (the machine's win sounds) says
    /// it plays one of its own.
    /// </summary>
    bool PlayOwnSound()
    {
        if (ShouldPlayBigWinSound == null)
        {
            return true;
        }

        foreach (Func<bool> listener in ShouldPlayBigWinSound.GetInvocationList())
        {
            if (!listener())
            {
                return false;
            }
        }
        return true;
    }

    IEnumerator ShowCor(CustomBigWin custom, CustomBigWin.Message message, BigWinType type, double amount)
    {
        BigWinAnimator animator = custom._animator;
        // A banner that only announces may have no count-up.
        CreditBalance countUp = animator._animateScore ? custom._countUp : null;
        Transform banner = custom._banner;

        banner.gameObject.SetActive(true);
        TextBoxProxy.SafeSetText(custom._titleText, message._title);
        if (custom._title != null && !string.IsNullOrEmpty(message._titleAnim))
        {
            custom._title.Show(message._titleAnim);
        }
        if (countUp != null)
        {
            countUp.Reset();
        }
        _tapArea.gameObject.SetActive(true);

        yield return StartCoroutine(animator.In(message, banner));

        // The count-up lasts as long as the win sound when one told its length, else the tier's time.
        float time = _soundLength > 0f ? _soundLength : CreditBalance.AnimationTimeForWinAmountCountUp(type, amount);
        if (countUp != null)
        {
            countUp.AddCredits(amount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, time);
            SpewManager.instance.SpewCoinsLoop(time, banner, Vector3.zero, CreditBalance.instanceTotalCredits, Vector3.zero);
        }

        Coroutine idle = StartCoroutine(animator.Idle(message, banner, _interrupted));
        float end = Time.time + time;
        while (Time.time < end && !_interrupted)
        {
            yield return null;
        }
        if (countUp != null)
        {
            countUp.StopCreditsAnimation(false);
        }
        SpewManager.instance.StopCoinsLoop();
        _countUpDone = true;
        if (OnStopScoreAnimation != null)
        {
            OnStopScoreAnimation();
        }
        animator.OnCountUpFinished();
        yield return idle;

        // Holds the win on screen while the win sound plays, at least the hold time, until a tap.
        float holdEnd = Time.time + custom._holdTime;
        while ((Time.time < holdEnd || _soundPlaying) && !_closeClicked)
        {
            yield return null;
        }

        _tapArea.gameObject.SetActive(false);
        yield return StartCoroutine(animator.Out(message, banner, custom._outTime));
        banner.gameObject.SetActive(false);

        FC.Debug.Log("BigWinText: banner done, " + (countUp != null ? countUp._textBox.text : message._title));
        _isBlockingFlow = false;
        if (OnHide != null)
        {
            OnHide();
        }
    }

    /// <summary>
    /// A tap on the banner: during the count-up it skips to the win, after it closes the banner.
    /// </summary>
    void UserClicked()
    {
        if (_countUpDone)
        {
            _closeClicked = true;
        }
        else
        {
            _interrupted = true;
        }

        _shown._animator.OnSkip();
        if (OnUserClicked != null)
        {
            OnUserClicked();
        }
    }

    public void NotifyBigWinSoundStarted(float length)
    {
        _soundLength = length;
        _soundPlaying = true;
    }

    public void NotifyBigWinSoundFinished()
    {
        _soundPlaying = false;
    }
}
