using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One free gift for the player (from a promo or the server): the prize and how much of it, and
/// whether it has been claimed.
/// </summary>
public class FreeGifts
{
	public string giftGuid;
	public string giftSource;
	public int prizeId;
	public ObscuredULong quantity;
	public bool isPermanent;
	public bool claimed;

	/// <summary>
	/// Claims a promo's gift once: it is kept as claimed, so the promo is not offered again. The
	/// promo's window gives the coins.
	/// </summary>
	public void ClaimPromoGift()
	{
		if (!FreeGiftManager.instance.IsGiftClaimable(this))
		{
			FC.Debug.LogWarning("FreeGifts.ClaimPromoGift: already claimed " + giftGuid);
			return;
		}

		FC.Debug.Log("FreeGifts.ClaimPromoGift: " + giftGuid + " " + quantity + " (" + giftSource + ")");
		FreeGiftManager.instance.SetClaimed(this);
	}
}
