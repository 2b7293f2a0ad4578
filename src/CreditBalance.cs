using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A balance on screen: the text counts up (or down) to the credits it was given. The top bar's
/// coin and gem balances and the free spin winnings register themselves as the static instances;
/// other balances (count-up screens) just show what they are given.
/// </summary>
public class CreditBalance : MonoBehaviour
{
    public enum BalanceType
    {
        None,
        TotalCredits,
        Gems,
        FreeSpin,
        LastWin,
    }

    public static CreditBalance instanceTotalCredits;
    public static CreditBalance instanceGems;
    public static CreditBalance instanceFreeSpin;
    public static CreditBalance instanceLastWin;

    /// <summary>
    /// Seconds a count-up takes when the caller gives neither a time nor a step.
    /// </summary>
    const float DEFAULT_COUNT_UP_TIME = 1f;

    public BalanceType _balanceType;
    public TextBoxProxy _textBox;

    /// <summary>
    /// Where coins flying to this balance land.
    /// </summary>
    public Transform _coinTarget;

    /// <summary>
    /// The balance the text counts toward.
    /// </summary>
    [HideInInspector]
    public ObscuredDouble _actualCredits;

    double _shownCredits;
    Coroutine _countUpCor;

    void Awake()
    {
        switch (_balanceType)
        {
            case BalanceType.TotalCredits:
                instanceTotalCredits = this;
                break;
            case BalanceType.Gems:
                instanceGems = this;
                break;
            case BalanceType.FreeSpin:
                instanceFreeSpin = this;
                break;
            case BalanceType.LastWin:
                instanceLastWin = this;
                break;
        }

        // A top bar balance made after loading shows the player's balance at once.
        CreditBalanceModel model = GetModel();
        if (model != null && Brain._fullyLoaded)
        {
            SetCredits(model.GetCredits());
        }
    }

    void OnDestroy()
    {
        if (instanceTotalCredits == this)
            instanceTotalCredits = null;
        if (instanceGems == this)
            instanceGems = null;
        if (instanceFreeSpin == this)
            instanceFreeSpin = null;
        if (instanceLastWin == this)
            instanceLastWin = null;
    }

    /// <summary>
    /// Once the save is loaded, the coin and gem balances show the player's balances.
    /// </summary>
    public static void OnFullyLoaded()
    {
        if (instanceTotalCredits != null)
        {
            instanceTotalCredits.SetCredits(Brain.instance._credits.GetCredits());
        }

        if (instanceGems != null)
        {
            instanceGems.SetCredits(Brain.instance._gems.GetCredits());
        }
    }

    /// <summary>
    /// Seconds a win's count-up takes: the tier's time from the animation settings (the top
    /// tier's for any above it); nothing to count takes no time.
    /// </summary>
    public static float AnimationTimeForWinAmountCountUp(BigWinText.BigWinType bigWinType, double amount)
    {
        float[] times = GameSettings.instance._animationSettings._countUpTimes;
        if (amount <= 0d || times.Length == 0)
        {
            return 0f;
        }

        return times[Mathf.Clamp((int)bigWinType, 0, times.Length - 1)];
    }

    /// <summary>
    /// Adds to the balance shown (a negative amount takes away). The text counts from what it shows
    /// to the new balance: at once when instant, else by countUpStep a frame when given, else over
    /// countUpTime seconds (DEFAULT_COUNT_UP_TIME when 0).
    /// </summary>
    public void AddCredits(double amount, bool instant = false, bool playSound = false,
        CreditBalanceModel.Giver giver = CreditBalanceModel.Giver.Other, string prefix = "",
        double countUpStep = 0, float countUpTime = 0, bool showWinEffect = false, bool fromBonus = false)
    {
        if (playSound || showWinEffect || fromBonus || !string.IsNullOrEmpty(prefix))
        {
            throw new NotImplementedException();
        }

        // The top bar's balances show an award times a promo's buff, as the model adds it.
        if (amount > 0 && (this == instanceTotalCredits || this == instanceGems))
        {
            amount *= PromoAction.GetPassiveBuffMod(this == instanceGems ? PromoAction.GiftType.Gems : PromoAction.GiftType.Coins);
        }
        _actualCredits = _actualCredits + amount;

        if (instant || !isActiveAndEnabled)
        {
            StopCreditsAnimation(false);
            return;
        }

        if (_countUpCor != null)
        {
            StopCoroutine(_countUpCor);
        }
        _countUpCor = StartCoroutine(CountUp(countUpStep, countUpTime > 0 ? countUpTime : DEFAULT_COUNT_UP_TIME));
    }

    /// <summary>
    /// Ends a count-up: the text jumps to the balance, or stays at what it shows when
    /// keepShownCredits.
    /// </summary>
    public void StopCreditsAnimation(bool keepShownCredits)
    {
        if (_countUpCor != null)
        {
            StopCoroutine(_countUpCor);
            _countUpCor = null;
        }

        if (!keepShownCredits)
        {
            ShowCredits(_actualCredits);
        }
    }

    IEnumerator CountUp(double step, float time)
    {
        double from = _shownCredits;
        float elapsed = 0f;

        while (_shownCredits != _actualCredits)
        {
            yield return null;

            double target = _actualCredits;
            double shown;
            if (step > 0)
            {
                shown = target > _shownCredits ? Math.Min(target, _shownCredits + step) : Math.Max(target, _shownCredits - step);
            }
            else
            {
                elapsed += Time.deltaTime;
                shown = elapsed >= time ? target : from + (target - from) * (elapsed / time);
            }
            ShowCredits(shown);
        }

        _countUpCor = null;
    }

    /// <summary>
    /// Adds to what the text shows, not to the balance: the start a count-up runs from.
    /// </summary>
    public void AddStartCredits(double credits)
    {
        ShowCredits(_shownCredits + credits);
    }

    /// <summary>
    /// Back to 0 at once.
    /// </summary>
    public void Reset()
    {
        SetCredits(0d);
    }

    void SetCredits(double credits)
    {
        _actualCredits = credits;
        StopCreditsAnimation(false);
    }

    void ShowCredits(double credits)
    {
        _shownCredits = credits;
        if (_textBox != null)
        {
            _textBox.text = credits.ToString("N0");
        }
    }

    CreditBalanceModel GetModel()
    {
        if (Brain.instance == null)
            return null;

        switch (_balanceType)
        {
            case BalanceType.TotalCredits:
                return Brain.instance._credits;
            case BalanceType.Gems:
                return Brain.instance._gems;
        }
        return null;
    }
}
