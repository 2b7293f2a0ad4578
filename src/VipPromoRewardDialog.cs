/*
 * Shows the VIP promo reward, waits for the player to claim it, then grants and animates it. Awake
 * fills the reward slots and days left and disables the claim button. Once the base window has
 * shown, Animate plays the intro, enables the button after a second and waits for the flag that
 * ClaimRewards sets. It then animates the prizes, credits coins and VIP points, marks the promo
 * reward claimed, sends a tracking event, fades out and closes. CanHide keeps the window open
 * until that sequence ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VipPromoRewardDialog : WindowV2
{
	[Serializable]
	public class Reward
	{
		public TreasurePrizeType _type;

		public GameObject _root;

		public TextBoxProxy _amount;

		public Image _icon;

		public Projectiles _projectiles;

		public Transform _diePrefab;
	}

	public static VipPromoRewardDialog instance;

	public Button _claimReward;

	public TextBoxProxy _daysLeft;

	[Header("Sounds")]
	public FCSoundClip _soundIntro;

	public FCSoundClip _soundGiftPrizePop;

	[Header("UI")]
	public List<VipPromoRewardDialog.Reward> _rewards = new List<VipPromoRewardDialog.Reward>();

	/// <summary>
	/// Stays false until Animate finishes, so CanHide refuses to close the window before the
	/// rewards are granted; _claimTrigger, set by the claim button, is polled once per frame by
	/// Animate.
	/// </summary>
	private bool _done;

	private bool _claimTrigger;

	private void Awake()
	{
		VipPromoRewardDialog.instance = this;
		this._done = false;
		this._claimReward.onClick.AddListener(new UnityAction(this.ClaimRewards));
		this._claimReward.interactable = false;
		this.SetData();
	}

	public void SetData()
	{
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		List<VipManagerModel.PromoReward> promoRewards = vipManagerModel.GetPromoRewards();
		this.SetupRewards(this._rewards, promoRewards);
		TextBoxProxy.SafeSetText(this._daysLeft, vipManagerModel._promoDaysLeft.ToString("N0"));
	}

	protected override void OnAfterShow()
	{
		base.OnAfterShow();
		// Runs after the base show transition, so the reward sequence starts only once the window
		// is fully visible.
		base.StartCoroutine(this.Animate());
	}

	private IEnumerator Animate()
	{
		this.FadeMusicWithLowPassFiler();
		this.PlaySound(this._soundIntro, 0f, 0f);
		yield return new WaitForSeconds(1f);
		this._claimReward.interactable = true;
		this.PlaySound(this._soundGiftPrizePop, 0f, 0f);
		while (!this._claimTrigger)
		{
			yield return null;
		}
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		List<VipManagerModel.PromoReward> promos = vipManagerModel.GetPromoRewards();
		List<PostPurchaseAnimator.PrizeEntry> prizeEntryList = new List<PostPurchaseAnimator.PrizeEntry>();
		promos.Map(delegate(VipManagerModel.PromoReward r)
		{
			prizeEntryList.Add(new PostPurchaseAnimator.PrizeEntry(r._amount, r._type));
		});
		// The prize animation gets a view for every slot in _rewards, whether or not the promo
		// includes that type.
		PostPurchaseAnimator.AnimatePrizes(prizeEntryList, this.GetPrizeViews());
		using (List<VipManagerModel.PromoReward>.Enumerator enumerator = promos.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VipManagerModel.PromoReward reward = enumerator.Current;
				// Only coins and VIP points are granted here; any other type is logged and
				// skipped, although it was still passed to the prize animation.
				switch (reward._type)
				{
				case TreasurePrizeType.CoinVariableAmount:
					Brain.instance._credits.AddCredits(reward._amount, false, CreditBalanceModel.Giver.Other, 0.0, false);
					break;
				case TreasurePrizeType.VIPPoints:
				{
					// The VIP points are passed as a float and tagged with the vippromo tracking
					// sub-event and the current server UTC time.
					VipManagerModel.AddPointsResult addPointsResult = Brain.instance._vipManagerModel.AddPointsNoMult((float)reward._amount, TrackingEventSub2.vippromo, ServerTimeManager.instance.GetServerTimeUtcNow(false), true);
					break;
				}
				default:
					ZENLANIX.Debug.LogError("Reward not supported " + reward._type);
					break;
				}
			}
		}
		vipManagerModel.PromoClaimReward();
		TrackingEngine.UploadEvent(this.GetTrackingEvent(), true);
		yield return this._rootCg.DOFade(0f, 0.2f).WaitForCompletion();
		this.RemoveMusicLowPassFilter();
		// Setting _done before TryHide lets CanHide pass; TryHide(false) still respects button
		// blocks.
		this._done = true;
		base.TryHide(false);
		yield break;
	}

	/// <summary>
	/// Builds the collect event from the VIP promo's first combo; the coin, gem and VIP point
	/// amounts come from that combo and are cast to ulong.
	/// </summary>
	public TrackingEvent GetTrackingEvent()
	{
		PromoInfo vipDataPromo = PromoManager.GetVipDataPromo();
		PromoInfo.ComboInfo combo = vipDataPromo.GetCombo(0);
		return new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.promo)
		{
			promo = vipDataPromo._id,
			store = vipDataPromo._type,
			segment = vipDataPromo._segmentName,
			refer = "VipPromoRewardDialog",
			interaction = "collect",
			coin_source = (ulong)combo._coinAmount,
			gem_source = (ulong)combo._gemAmount,
			vip_exp_source = (ulong)combo._vipPoints,
			val = 1.0,
			sub3 = vipDataPromo._tokenName,
			sub4 = vipDataPromo._tokenState,
			sub5 = vipDataPromo._tokenName2,
			sub6 = vipDataPromo._tokenState2
		};
	}

	protected override bool CanHide()
	{
		return this._done;
	}

	/// <summary>
	/// Uses the same matching as the panel: the first view of the reward's type gets the amount in
	/// N0 format, and unmatched types are logged.
	/// </summary>
	private void SetupRewards(List<VipPromoRewardDialog.Reward> rewardViews, List<VipManagerModel.PromoReward> rewards)
	{
		using (List<VipManagerModel.PromoReward>.Enumerator enumerator = rewards.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VipManagerModel.PromoReward r = enumerator.Current;
				VipPromoRewardDialog.Reward reward = rewardViews.Find((VipPromoRewardDialog.Reward rv) => rv._type == r._type);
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

	private void ClaimRewards()
	{
		this._claimTrigger = true;
	}

	private void FadeMusicWithLowPassFiler()
	{
		if (AudioPlayer.instance != null)
		{
			AudioPlayer.instance.FadeMusicWithLowPassFiler();
		}
	}

	private void RemoveMusicLowPassFilter()
	{
		if (AudioPlayer.instance != null)
		{
			AudioPlayer.instance.RemoveMusicLowPassFilter();
		}
	}

	/// <summary>
	/// The two branches differ only in the last argument: a duration of about zero is passed as
	/// exactly 0. Nothing plays when there is no AudioPlayer or the clip is invalid.
	/// </summary>
	private void PlaySound(FCSoundClip clip, float delay = 0f, float duration = 0f)
	{
		if (AudioPlayer.instance != null && FCSoundClip.IsValid(clip))
		{
			if (Mathf.Approximately(duration, 0f))
			{
				AudioPlayer.instance.PlaySoundEffect(clip, delay, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f);
			}
			else
			{
				AudioPlayer.instance.PlaySoundEffect(clip, delay, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, duration);
			}
		}
	}

	/// <summary>
	/// Each view flies from its slot's position to the total-credits coin target, except Pinata,
	/// which flies to the bonus coin source.
	/// </summary>
	private List<PostPurchaseAnimator.PrizeView> GetPrizeViews()
	{
		List<PostPurchaseAnimator.PrizeView> prizeViews = new List<PostPurchaseAnimator.PrizeView>();
		this._rewards.Map(delegate(VipPromoRewardDialog.Reward r)
		{
			Vector3 to = CreditBalance.instanceTotalCredits._coinTarget.position;
			if (r._type == TreasurePrizeType.Pinata)
			{
				to = Bonus.instance._coinSource.transform.position;
			}
			prizeViews.Add(new PostPurchaseAnimator.PrizeView
			{
				_projectiles = r._projectiles,
				_diePrefab = r._diePrefab,
				_type = r._type,
				from = r._root.transform.position,
				to = to
			});
		});
		return prizeViews;
	}
}
