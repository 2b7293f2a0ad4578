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

	public bool IsGiftClaimable(FreeGifts gift)
	{
		throw new NotImplementedException();
	}
}
