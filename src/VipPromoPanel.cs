/*
 * Fills the VIP promo panel from VipManagerModel. When the promo is active it shows the purchased
 * view with the days left; otherwise it shows the available view with the full promo length and
 * the store price. Both views list the same promo rewards, matched to view slots by prize type.
 * Tapping purchase opens the VIP promo offer and tries to hide the IAP screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VipPromoPanel : MonoBehaviour
{
	[Serializable]
	public class Reward
	{
		public TreasurePrizeType _type;

		public GameObject _root;

		public TextBoxProxy _amount;

		public Image _icon;
	}

	[Serializable]
	public class AvailablePanel
	{
		public GameObject _root;

		public TextBoxProxy _daysLeft;

		public TextBoxProxy _price;

		public Image _background;

		public Button _purchaseButton;

		public List<VipPromoPanel.Reward> _rewards = new List<VipPromoPanel.Reward>();

		public string _pricePrefix = "Only ";
	}

	[Serializable]
	public class PurchasedPanel
	{
		public GameObject _root;

		public TextBoxProxy _daysLeft;

		public Image _background;

		public List<VipPromoPanel.Reward> _rewards = new List<VipPromoPanel.Reward>();
	}

	[SerializeField]
	private VipPromoPanel.AvailablePanel _availablePanel;

	[SerializeField]
	private VipPromoPanel.PurchasedPanel _purchasedPanel;

	private void Awake()
	{
		this._availablePanel._purchaseButton.onClick.AddListener(new UnityAction(this.OnPurchase));
		this.Init();
	}

	private void Init()
	{
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		List<VipManagerModel.PromoReward> promoRewards = vipManagerModel.GetPromoRewards();
		if (vipManagerModel._promoActive)
		{
			FCUtils.SafeSetStatusInv(this._purchasedPanel._root, this._availablePanel._root);
			TextBoxProxy.SafeSetText(this._purchasedPanel._daysLeft, vipManagerModel._promoDaysLeft.ToString("N0"));
			this.SetupRewards(this._purchasedPanel._rewards, promoRewards);
		}
		else
		{
			FCUtils.SafeSetStatusInv(this._availablePanel._root, this._purchasedPanel._root);
			// Shows the whole promo length rather than the time left; a 7-day duration, for
			// example, displays "7".
			TextBoxProxy.SafeSetText(this._availablePanel._daysLeft, vipManagerModel._promoDuration.TotalDays.ToString("N0"));
			// When no VIP promo is found, GetVipPromoPrice returns an empty string and only the
			// prefix is shown.
			TextBoxProxy.SafeSetText(this._availablePanel._price, this._availablePanel._pricePrefix + this.GetVipPromoPrice());
			this.SetupRewards(this._availablePanel._rewards, promoRewards);
		}
	}

	/// <summary>
	/// For each model reward, Find picks the first view with the same prize type and writes the
	/// amount with group separators; under an English culture, 2500 becomes "2,500". Views with no
	/// matching reward keep their text, and a reward type with no view is only logged.
	/// </summary>
	private void SetupRewards(List<VipPromoPanel.Reward> rewardViews, List<VipManagerModel.PromoReward> rewards)
	{
		using (List<VipManagerModel.PromoReward>.Enumerator enumerator = rewards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VipManagerModel.PromoReward r = enumerator.Current;
				VipPromoPanel.Reward reward = rewardViews.Find((VipPromoPanel.Reward rv) => rv._type == r._type);
				if (reward != null)
				{
					reward._amount.text = r._amount.ToString("N0");
				}
				else
				{
					ZENLANIX.Debug.LogError("Reward view not found for " + r._type);
				}
			}
		}
	}

	private void OnPurchase()
	{
		PromoInfo vipDataPromo = PromoManager.GetVipDataPromo();
		if (vipDataPromo != null)
		{
			PromoManager.DownloadAndShowPromo(vipDataPromo);
			IAPScreenV2.instance.TryHide(false);
		}
	}

	private string GetVipPromoPrice()
	{
		PromoInfo vipDataPromo = PromoManager.GetVipDataPromo();
		if (vipDataPromo == null)
		{
			return string.Empty;
		}
		return IAPManager.instance.GetPriceForSku(vipDataPromo._comboInfo[0].GetFullSku());
	}
}
