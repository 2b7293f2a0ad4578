using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's free gifts, by gift guid. Listeners hear when the list changes and when a gift is
/// removed (by its guid).
/// </summary>
public class FreeGiftManager : MonoBehaviour
{
	public static FreeGiftManager instance;

	public Dictionary<string, FreeGifts> _freeGifts = new Dictionary<string, FreeGifts>();

	public event Action _onFreeGiftsListUpdated;
	public event Action<string> _onFreeGiftRemoved;

	void Awake()
	{
		instance = this;
	}

	private const string CLAIMED_KEY = "gift_claimed_";

	/// <summary>
	/// A gift is claimable until it has been claimed; claims are kept in the save.
	/// </summary>
	public bool IsGiftClaimable(FreeGifts gift)
	{
		GenericKeyValueCollection values = DataPersister.instance._data.genericKeyValueCollection;
		bool claimedBefore = values != null && values._values != null && values._values.ContainsKey(CLAIMED_KEY + gift.giftGuid);
		return !gift.claimed && !claimedBefore;
	}

	/// <summary>
	/// Notes the gift as claimed in the save and drops it from the list.
	/// </summary>
	public void SetClaimed(FreeGifts gift)
	{
		gift.claimed = true;
		DataPersister.instance._data.genericKeyValueCollection.Set(CLAIMED_KEY + gift.giftGuid, gift.giftSource);
		if (_freeGifts.Remove(gift.giftGuid) && _onFreeGiftRemoved != null)
		{
			_onFreeGiftRemoved(gift.giftGuid);
		}
		if (_onFreeGiftsListUpdated != null)
		{
			_onFreeGiftsListUpdated();
		}
	}
}
