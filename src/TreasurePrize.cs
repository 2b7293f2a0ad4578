/*
 * Grants a prize of one type and quantity. The static GivePrize changes only the Brain model,
 * through per-type *Model helpers. The instance GivePrize picks a per-type handler that reads the
 * SyncType flags: the View flag drives visual work such as amount text on _view, coin or star
 * spews, key flights and displayed balances, and the Model flag calls the same *Model helper.
 * Handlers run onPrizeGiveCb either immediately or after a delay that matches their animation.
 * SetQuantity supplies the amount and the coin-payout switch that GiveCoins checks, and
 * GetNameForPrize gives display names.
 */
using System;
using UnityEngine;
using Debug = FC.Debug;

public sealed class TreasurePrize : MonoBehaviour
{
    public TreasurePrizeType _type;
    public double _quantity;
    /// <summary>
    /// Read only by GiveCoins; when false, a coin prize grants nothing.
    /// </summary>
    public bool _giveCoinPrize;

    [Multiline]
    public string _description = string.Empty;

    public string _name;

    /// <summary>
    /// Optional view; when null, the handlers animate from this object's transform and show no
    /// amount text.
    /// </summary>
    [HideInInspector] public TreasurePrizeAnimator _view;

    private bool _spewGift;

    private bool _useFreeSpinCreditBalance;

    public void SetQuantity(double quantity, bool addCoinsToBank)
    {
        _quantity = quantity;
        _giveCoinPrize = addCoinsToBank;
    }

    /// <summary>
    /// Applies a prize to the model only, with no view work.
    /// </summary>
    public static void GivePrize(Brain brain, TreasurePrizeType type, double quantity)
    {
        // Cards has no case and falls to the default, which changes nothing.
        Action<Brain, double> action = null;

        switch (type)
        {
            case TreasurePrizeType.CoinVariableAmount:
                action = GiveCoinsModel;
                break;

            case TreasurePrizeType.ExperienceVariableAmount:
                action = GiveExperienceModel;
                break;

            case TreasurePrizeType.VIPPoints:
                action = GiveVIPPointsModel;
                break;

            case TreasurePrizeType.MaxBet:
                action = GiveMaxBetModel;
                break;

            case TreasurePrizeType.Key:
                action = GiveKeyModel;
                break;

            case TreasurePrizeType.Gems:
                action = GiveGemsModel;
                break;

            default:
                action = GiveUnknownModel;
                break;
        }

        if (action != null) action.Invoke(brain, quantity);
    }

    private static void GiveCoinsModel(Brain brain, double quantity)
    {
        brain._credits.AddCredits(quantity);
    }

    private static void GiveExperienceModel(Brain brain, double quantity)
    {
        brain._xp.AddExperienceRaw(quantity);
    }

    private static void GiveVIPPointsModel(Brain brain, double quantity)
    {
        // The quantity is narrowed to float for the VIP model.
        brain._vipManagerModel.AddPointsNoMult((float) quantity, TrackingEventSub2.level_up, DateTime.MinValue);
    }

    private static void GiveMaxBetModel(Brain brain, double quantity)
    {
        // The quantity is ignored; only the bet amounts are refreshed.
        brain._slotMachineModel.UpdateBetAmounts(true);
    }

    private static void GiveKeyModel(Brain brain, double quantity)
    {
        // The cast truncates, so 2.9 grants 2 keys.
        brain._keyManager.AddKeys((int) quantity);
    }

    private static void GiveGemsModel(Brain brain, double quantity)
    {
        brain._gems.AddCredits(quantity);
    }

    private static void GiveUnknownModel(Brain brain, double quantity)
    {
    }

    public static string GetNameForPrize(TreasurePrizeType prizeType)
    {
        // Ignores quantity; the overload below gives singular or plural forms.
        if (IsCoinGift(prizeType)) return "Coins";

        if (prizeType == TreasurePrizeType.ExperienceVariableAmount) return "Experience";

        if (prizeType == TreasurePrizeType.Key) return "Key";

        if (prizeType == TreasurePrizeType.VIPPoints) return "VIP Points";

        if (prizeType == TreasurePrizeType.Gems) return "Gems";

        if (prizeType == TreasurePrizeType.Cards) return "Cards";

        return "Prize";
    }

    public static string GetNameForPrize(TreasurePrizeType prizeType, double quantity)
    {
        if (IsCoinGift(prizeType)) return "Coins";
        
        if (prizeType == TreasurePrizeType.ExperienceVariableAmount) return "Experience";
        
        if (prizeType == TreasurePrizeType.Key)
        {
            // Plural only above 1: a quantity of 2 gives "Keys", while 1 and 0 give "Key".
            return quantity > 1 ? "Keys" : "Key";
        }

        if (prizeType == TreasurePrizeType.VIPPoints) return "VIP Points";
        
        if (prizeType == TreasurePrizeType.Gems)
        {
            return quantity > 1 ? "Gems" : "Gem";
        }

        if (prizeType == TreasurePrizeType.Cards)
        {
            return quantity > 1 ? "Cards" : "Card";
        }

        return "Prize";
    }

    public static bool IsCoinGift(TreasurePrizeType prizeType)
    {
        return prizeType == TreasurePrizeType.CoinVariableAmount;
    }

    private void GiveBoost(Action onPrizeGiveCb, SyncType syncType = SyncType.ModelView)
    {
    }

    /// <summary>
    /// Reads Brain.instance on every access instead of caching it.
    /// </summary>
    private Brain _brain
    {
        get { return Brain.instance; }
    }

    /// <summary>
    /// The spew and free-spin flags are stored on the instance so the per-type handlers can read
    /// them.
    /// </summary>
    public void GivePrize(Action onPrizeGiveCb, SyncType syncType = SyncType.ModelView,
        CreditBalanceModel.Giver giver = CreditBalanceModel.Giver.SlotMachineWin,
        bool playSounds = false, bool spewGift = true, bool useFreeSpinCreditBalance = false)
    {
        _spewGift = spewGift;
        _useFreeSpinCreditBalance = useFreeSpinCreditBalance;

        // All handlers share one signature; any type without a case, Cards included, goes to
        // GiveUnknown, which logs an error.
        Action<Action, SyncType, CreditBalanceModel.Giver, bool> action = null;
        switch (_type)
        {
            case TreasurePrizeType.CoinVariableAmount:
                action = GiveCoins;
                break;

            case TreasurePrizeType.ExperienceVariableAmount:
                action = GiveExperience;
                break;

            case TreasurePrizeType.VIPPoints:
                action = GiveVIPPoints;
                break;

            case TreasurePrizeType.MaxBet:
                action = GiveMaxBet;
                break;

            case TreasurePrizeType.Key:
                action = GiveKey;
                break;

            case TreasurePrizeType.Gems:
                action = GiveGems;
                break;

            default:
                action = GiveUnknown;
                break;
        }

        if (action != null) action.Invoke(onPrizeGiveCb, syncType, giver, playSounds);
    }

    /// <summary>
    /// Distributes values (coins) to the coin bank and displays the gift for the player
    /// </summary>
    private void GiveCoins(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        // When addCoinsToBank was false, nothing is given; onPrizeGiveCb is still called.
        if (!_giveCoinPrize)
        {
            if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
            return;
        }

        // The View branch adds to a displayed CreditBalance, and the Model step at the end credits
        // brain._credits separately, so ModelView does both.
        if ((syncType & SyncType.View) != 0)
        {
            Transform fromTransform = _view != null ? _view.transform : transform;

            if (_view != null)
                _view.ShowText(_quantity);

            if (_spewGift)
            {
                Vector3 addToPosition = Vector3.zero;

                // The extra target offset applies only while free spins are active and the
                // free-spin balance was requested.
                if (SlotMachine.instance != null &&
                    SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins &&
                    _useFreeSpinCreditBalance)
                    addToPosition = new Vector3(512, 300, fromTransform.position.z);

                Vector3 additionalFromPosition = Vector3.zero;
                if (GameSettings.instance._isLights)
                    additionalFromPosition = new Vector3(-150, 0, 0);

                // Coins go to the free-spin balance only when free spins are active and
                // useFreeSpinCreditBalance was passed; otherwise they go to the total-credits
                // balance.
                CreditBalance toBalance = _brain._slotMachineModel._isFreeSpinningOrWonFreeSpins &&
                                          _useFreeSpinCreditBalance
                    ? CreditBalance.instanceFreeSpin
                    : CreditBalance.instanceTotalCredits;

                float time = 1.5f;

                // When the chosen balance is null, neither the spew nor onPrizeGiveCb runs on this
                // path.
                if (toBalance != null)
                {
                    toBalance.AddCredits(_quantity, false, false, giver);

                    SpewManager.instance.SpewCoinsLoop(time, fromTransform, additionalFromPosition, toBalance,
                        addToPosition);

                    // The callback waits out the 1.5-second spew.
                    if (onPrizeGiveCb != null) HelperMethods.CallAfterDelay(onPrizeGiveCb, time);
                }

                if (GameSettings.instance._isLights && UiManagerLights.instance != null)
                {
                    UiManagerLights.instance.AnimateCredits(true, false);
                    // The lights credit animation is switched off after time + 2, which is 3.5
                    // seconds.
                    HelperMethods.CallAfterDelay(() => { UiManagerLights.instance.AnimateCredits(false, true); }, time + 2);
                }
            }
            else
            {
                const int LoopCount = 19;

                // Coin audio plays for 19 clip lengths, and the callback waits the same duration.
                float durationInSeconds = AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * LoopCount;

                SpewManager.instance.LoopCoinAudio(durationInSeconds);
                
                // Credits are added right away below, while the callback still waits for the audio
                // to finish.
                if (onPrizeGiveCb != null) HelperMethods.CallAfterDelay(onPrizeGiveCb, durationInSeconds);

                // give credits immediately w/o spewing
                if (CreditBalance.instanceTotalCredits != null)
                    CreditBalance.instanceTotalCredits.AddCredits(_quantity, false, false, CreditBalanceModel.Giver.SlotMachineWin,
                        string.Empty, GameSettings.instance._isClassic ? _quantity / 17 : 0);
                else
                    Debug.LogError("CreditBalance is null.");
            }
        }
        else if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();

        // Runs regardless of the View branch, so a Model-only sync still credits the bank.
        if ((syncType & SyncType.Model) != 0) GiveCoinsModel(_brain, _quantity);
    }

    private void GiveExperience(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        // The VIP multiplier (and a promo's buff) applies to model and view alike. A base of 100 at a
        // multiplier of 1.5 grants and shows 150.
        double multiplier = Brain.instance._vipManagerModel.GetCurrentXpMultiplier() * PromoAction.GetPassiveBuffMod(PromoAction.GiftType.Exp);
        double qty = _quantity * multiplier;

        // The model is updated before any animation starts.
        if ((syncType & SyncType.Model) != 0) GiveExperienceModel(_brain, qty);

        if ((syncType & SyncType.View) != 0)
        {
            Transform fromTransform = _view != null ? _view.transform : transform;
            Vector3 toPosition = ExpManager.instance.transform.position;
            if (ExpManager.instance._starT != null)
            {
                toPosition = ExpManager.instance._starT.position;
            }
            // toZ is captured before toPosition.z may be overwritten; the spew receives the depth
            // gap between the source and this z.
            float toZ = toPosition.z;

            if (_view != null)
            {
                _view.ShowText(qty);
                Vector3 fromPosition = _view.transform.position;
                toPosition.z = fromPosition.z;
            }

            bool isLights = GameSettings.instance._isLights;
            if (_spewGift)
            {
                // The star spew offset uses the target found above, the manager's own when it has no
                // star transform.
                ExpManager.instance.AddFakeExperienceWithSpewingStars(qty, fromTransform, 5, false, 1, false, 70f,
                    250f, false, -50, fromTransform.position.z - toZ,
                    () =>
                    {
                        if(onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
                    }, isLights ? 0.25f : 1);
            }
            else
            {
                if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
            }

            if (playSounds)
            {
                AudioPlayer.instance.PlaySoundEffect(
                    AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.ExperienceVariableAmount));
            }

            if (isLights)
            {
                UiManagerLights.instance.AnimateLevel(true);
                // The lights level animation is switched off after 2 seconds.
                HelperMethods.CallAfterDelay(() => { UiManagerLights.instance.AnimateLevel(false); }, 2);
            }
        }
        else if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }

    private void GiveVIPPoints(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        if ((syncType & SyncType.Model) != 0) GiveVIPPointsModel(_brain, _quantity);

        if ((syncType & SyncType.View) != 0)
        {
            if (_view != null) _view.ShowText(_quantity, " VIP");

            VipManagerView.instance.AnimateVipPoints();
            
            // Opens the VIP main window only while the player data says it has not been shown.
            if (Brain.instance._pd != null && Brain.instance._pd.vipWindowShown == false)
            {
                UiManager.instance.ShowVIPMainWindow(null, FullScreenWindow.TransitionType.scale);
            }
        }

        // Runs immediately whatever the sync flags are.
        if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }

    private void GiveMaxBet(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        SlotMachineModel model = _brain._slotMachineModel;
        // Either flag triggers the full model update and the bet reset; with neither flag, only
        // the callback runs.
        if ((syncType & SyncType.Model) != 0 || (syncType & SyncType.View) != 0)
        {
            GiveMaxBetModel(_brain, _quantity);
            SlotMachine.instance.ChangeBetIndex(0, false);

            if (_view != null)
            {
                // Shows the last entry of the bet table for the next level. For example, a table
                // of {100, 500, 1000} displays 1,000.
                double[] maxBets = BetAmountManager.GetBetAmountsForLevelAndTheme(_brain._xp._expLevel + 1, string.Empty, true);
                _view.ShowText(maxBets[maxBets.Length - 1]);
            }
        }

        if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }

    private void GiveKey(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        // The promo buff multiplies the quantity and the result is truncated: 3 × 1.5 = 4.5 gives
        // 4 keys.
        int qty = (int) (_quantity * PromoAction.GetPassiveBuffMod(PromoAction.GiftType.Keys));

        if ((syncType & SyncType.View) != 0 && KeyManagerUI.instance != null)
        {
            Vector3 fromPos = Vector3.zero;
            if (_view != null)
            {
                // The text shows the unbuffered _quantity, while the animation and the model use
                // qty.
                _view.ShowText(_quantity);
                fromPos = _view.transform.position;
                fromPos.z = 0;
            }

            Vector3 toPos = KeyManagerUI.instance._keyLocator.transform.position;
            toPos.z = fromPos.z;

            // Computed before the model update below, so the UI ends at the old count plus qty.
            int newValue = Brain.instance._keyManager._keys + qty;

            KeyManagerUI.instance.AnimateKeys(fromPos, toPos, qty, 1f,
                () => { KeyManagerUI.instance.SetKeys(newValue); });
        }

        if ((syncType & SyncType.Model) != 0) GiveKeyModel(_brain, qty);

        if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }

    private void GiveGems(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        if ((syncType & SyncType.View) != 0)
        {
            if (_view != null) _view.ShowText(_quantity);

            // The displayed gem balance changes only with the View flag; the model is credited
            // separately below.
            if (CreditBalance.instanceGems != null)
                CreditBalance.instanceGems.AddCredits(_quantity, false, false, giver);
        }

        if ((syncType & SyncType.Model) != 0) GiveGemsModel(_brain, _quantity);

        if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }

    private void GiveUnknown(Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver,
        bool playSounds = false)
    {
        Debug.LogError("Prize type not determined.");

        // Calls the empty helper, so an unknown type changes no state apart from the error log.
        GiveUnknownModel(_brain, _quantity);

        if (onPrizeGiveCb != null) onPrizeGiveCb.Invoke();
    }
}
