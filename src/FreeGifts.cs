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

	public void ClaimPromoGift()
	{
		throw new NotImplementedException();
	}
}
