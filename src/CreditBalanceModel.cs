using System;

/// <summary>
/// A balance of the player (coins or gems). The amount lives in the save
/// (DataPersister.instance._data); the view showing it is the CreditBalance of the same type.
/// </summary>
public class CreditBalanceModel
{
    public enum CreditType
    {
        Coins,
        Gems,
    }

    /// <summary>
    /// Who gives the credits.
    /// </summary>
    public enum Giver
    {
        SlotMachineWin,
        Other,
    }

    readonly CreditType _type;

    public CreditBalanceModel(CreditType type)
    {
        _type = type;
    }

    /// <summary>
    /// The balance on screen for this model, or null while it is not loaded.
    /// </summary>
    public CreditBalance _view
    {
        get { return _type == CreditType.Coins ? CreditBalance.instanceTotalCredits : CreditBalance.instanceGems; }
    }

    public double GetCredits()
    {
        PersistedData data = DataPersister.instance._data;
        return _type == CreditType.Coins ? data.numCoins : data.numGems;
    }

    /// <summary>
    /// Adds to the balance in the save (a negative amount takes away), an award times a promo's
    /// buff while one applies (the view applies it too). With updateView the view
    /// gets the same amount, counting up (in steps of countUpStep when given) or at once when
    /// instant; without it the caller shows the credits on the view itself.
    /// </summary>
    public void AddCredits(double amount, bool updateView = false, Giver giver = Giver.Other, double countUpStep = 0, bool instant = false)
    {
        PersistedData data = DataPersister.instance._data;
        double award = amount > 0 ? amount * PromoAction.GetPassiveBuffMod(_type == CreditType.Coins ? PromoAction.GiftType.Coins : PromoAction.GiftType.Gems) : amount;
        if (_type == CreditType.Coins)
        {
            data.numCoins += award;
        }
        else
        {
            data.numGems += award;
        }

        CreditBalance view = _view;
        if (updateView && view != null)
        {
            view.AddCredits(amount, instant, false, giver, string.Empty, countUpStep);
        }
    }
}
