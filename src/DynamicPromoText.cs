/*
 * Fills a promo's labels from the combo that _comboId picks: coin, experience, key, VIP point and
 * card counts, the store price, a strike-through price and the VIP-scaled bonus percent. Any label
 * whose value is zero is hidden. Its buttons forward purchase, gift, action and tournament
 * requests to the parent PromoV2.
 */
using System;
using UnityEngine;

/// <summary>
/// Dynamically populate a text field
/// </summary>
public class DynamicPromoText : MonoBehaviour
{
    /// <summary>
    /// Index of the promo combo this component shows.
    /// </summary>
    public int _comboId;
    public CustomFont _coinAmount;
    public CustomFont _expAmount;
    public CustomFont _keysAmount;
    public CustomFont _vipAmount;
    public CustomFont _price;
    public CustomFont _strikeThrough;
    public CustomFont _bonusPercent;
    public CustomFont _cardAmount;

    PromoV2 _promo;
    PromoInfo.ComboInfo _comboInfo;
    IAPPackageData _packageData;

    public void Init(PromoV2 promo)
    {
        _promo = promo;
        _comboInfo = _promo._info.GetCombo(_comboId);

        // Coins come from the store package, so a combo with no sku shows no coin amount and
        // leaves _packageData null.
        if (!String.IsNullOrEmpty(_comboInfo._sku))
        {
            _packageData = _comboInfo.GetIAPPackageData();
            UpdateText(_coinAmount, _packageData.FinalCoinAmount(Brain.instance._vipManagerModel));
        }

        UpdateText(_expAmount, _comboInfo._expAmount);
        UpdateText(_keysAmount, _comboInfo._keyAmount);
        UpdateText(_vipAmount, _comboInfo._vipPoints);
        UpdateText(_cardAmount, _comboInfo._numCards);

        // With no sku the price is zero, which hides the price label.
        if (StringExtensions.IsEmpty(_comboInfo._sku))
        {
            UpdateText(_price, 0);
        }
        else
        {
            if (_price != null) _price.SetPriceText(IAPManager.instance.GetPriceForSku(_comboInfo.GetFullSku()));
        }

        if (!String.IsNullOrEmpty(_comboInfo._strikeThrough))
        {
            double doubleValue = 0;
            // A numeric value is shown as a number; anything else is treated as a sku and shown as
            // that sku's store price.
            if (Double.TryParse(_comboInfo._strikeThrough, out doubleValue))
            {
                UpdateText(_strikeThrough, doubleValue);
            }
            else
            {
                var price = IAPManager.instance.GetPriceForSku(_comboInfo.GetFullStrikeThrough());
                // When the price lookup returns "???", the strike-through label is hidden.
                if (price == "???")
                {
                    UpdateText(_strikeThrough, 0);
                }
                else
                {
                    if (_strikeThrough != null) _strikeThrough.SetPriceText(price);
                }
            }
        }

        var totalMult = Brain.instance._vipManagerModel.GetCurrentCoinPackageMultiplier() + 1;
        // Scales the bonus by one plus the VIP coin multiplier and rounds to the nearest 5. A 20
        // percent bonus at multiplier 0.5 gives 30; 17 at 0.25 gives 21.25, which becomes 20.
        var bonusPercentRounded = Mathf.RoundToInt(_comboInfo._bonusPercent * totalMult / 5) * 5;
        UpdateText(_bonusPercent, bonusPercentRounded);
    }

    void UpdateText(CustomFont textbox, double value)
    {
        if (textbox != null)
        {
            // Zero hides the label's root rather than showing "0".
            if (value == 0)
            {
                Debug.Log("DynamicPromoText: no value for " + textbox.gameObject.name + ", hiding text");
                textbox.SetActiveRoot(false);
            }
            else
            {
                textbox.SetTextSpecial(value);
            }
        }
    }

    public void DoPurchase()
    {
        _promo.DoPurchase(_comboInfo);
    }

    public void GiveComboGift()
    {
        // Coins are paid only when the gift claim succeeds; GiveCreditsForPurchase grants the rest
        // itself and returns the coin amount for the balance display.
        if (_comboInfo.ClaimGift())
        {
            CreditBalance.instanceTotalCredits.AddCredits(_promo.GiveCreditsForPurchase(_packageData)._coinsAmount);
        }
    }

    public void TriggerActions()
    {
        _comboInfo.TriggerActions(_promo);
    }

    public void ShowTournaments()
    {
        // The follow-up runs once the promo has hidden: from a slot machine it goes back to the
        // lobby, otherwise it expands the tournament sidebar if one exists.
        if (UiManager.instance.InSlotMachine)
        {
            _promo.AddOnHideCallback((p) => { UiManager.instance.ShowLobby(); });
        }
        else if (TournamentLobbySideBar.instance != null)
        {
            _promo.AddOnHideCallback((p) => { TournamentLobbySideBar.instance.ShowExpanded(true); });
        }
        _promo.TryHide(false);
    }
}
